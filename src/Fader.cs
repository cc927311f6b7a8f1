using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Raises fadeColor's alpha to opaque, loads fadeScene, lowers it again and destroys itself.
/// Drawing the colour is left to the renderer.
/// </summary>
public class Fader : MonoBehaviour
{
    [HideInInspector]
    public bool start = false;
    [HideInInspector]
    public float fadeDamp = 0.0f;
    [HideInInspector]
    public string fadeScene;
    [HideInInspector]
    public Color fadeColor;

    bool started = false;
    bool loaded = false;

    void Update()
    {
        if (!start)
        {
            return;
        }

        if (!started)
        {
            started = true;
            fadeColor.a = 0;
            DontDestroyOnLoad(gameObject);
        }

        if (!loaded)
        {
            fadeColor.a = Mathf.Min(fadeColor.a + fadeDamp * Time.deltaTime, 1);
            if (fadeColor.a >= 1)
            {
                loaded = true;
                SceneManager.LoadScene(fadeScene);
            }
        }
        else
        {
            fadeColor.a = Mathf.Max(fadeColor.a - fadeDamp * Time.deltaTime, 0);
            if (fadeColor.a <= 0)
            {
                Destroy(gameObject);
            }
        }
    }
}

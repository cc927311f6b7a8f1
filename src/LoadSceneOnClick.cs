/*
 * Scene navigation for buttons. Both paths reset Time.timeScale to 1 so a paused game does not
 * carry into the next scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSceneOnClick : MonoBehaviour
{

    public void LoadByIndex(int sceneIndex)
    {
        SceneManager.LoadScene(sceneIndex);
        Time.timeScale = 1f;
    }

    public void GoToMainMenu()
    {
        Time.timeScale = 1f;
        Initiate.Fade("MainMenuScene", Color.black, 1f);
    }
}

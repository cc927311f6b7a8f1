/*
 * Fades the attached AudioSource from silence up to AudioLevel, then removes this component.
 */
using UnityEngine;

public class AudioFadeIn : MonoBehaviour
{
    private AudioSource audio;
    public int FadeInTime = 10;
    public float AudioLevel = 0.1f;

    void Start()
    {
        audio = GetComponent<AudioSource>();
        audio.volume = 0.0f;
    }


    void FixedUpdate()
    {
        if (audio.volume < AudioLevel)
        {
            // At 0.0002 per fixed step, reaching 0.1 takes 500 steps, about 10 seconds at Unity's
            // default 0.02 s timestep.
            audio.volume += 0.0002f;
        }
        else
        {
            Destroy(this);
        }

    }

}

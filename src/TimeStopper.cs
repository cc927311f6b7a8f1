/*
 * Pauses game time while this object is enabled and resumes it when the object is disabled.
 */
using UnityEngine;

public class TimeStopper : MonoBehaviour
{
    void OnEnable()
    {
        Time.timeScale = 0f;
    }

    void OnDisable()
    {
        Time.timeScale = 1f;
    }
}

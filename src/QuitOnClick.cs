/*
 * Button handler that quits the application. Application.Quit does nothing inside the Unity
 * editor.
 */
using UnityEngine;

public class QuitOnClick : MonoBehaviour
{
    public void Quit()
    {
        Application.Quit();
    }
}

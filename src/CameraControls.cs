/*
 * Button handlers for the camera: the left handler only logs, and the right one rotates the main
 * camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraControls : MonoBehaviour
{
    public void onRotateLeft()
    {
        Debug.Log("ping");
    }

    public void onRotateRight()
    {
        Debug.Log("pong");
        // Rotate applies these Euler angles relative to the current orientation, so repeated
        // clicks add up.
        Camera.main.transform.Rotate(new Vector3(30, -90, 0));
    }
}

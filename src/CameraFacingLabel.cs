/*
 * Once at start, gives this object the main camera's rotation so the label faces the viewer.
 */
using UnityEngine;

public class CameraFacingLabel : MonoBehaviour
{
    void Start()
    {
        Camera cam = Camera.main;
        Vector3 pos = cam.transform.position - transform.position;
        pos.x = pos.z = 10f;
        transform.LookAt(cam.transform.position - pos);
        transform.rotation = cam.transform.rotation;
    }
}

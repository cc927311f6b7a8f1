/*
 * Sinks an object by startingDepth at start. After delayInSeconds, it moves the object back up to
 * its original local position at speed units per second, and removes this component once it
 * arrives.
 */
using UnityEngine;

/// <summary>
/// emulates an animation of the land raising from the sea
/// </summary>
public class LandCreationAnimator : MonoBehaviour
{
    public float delayInSeconds;
    public float speed = 8f;
    public float startingDepth = -3;

    private Vector3 startingPosition;

	// Use this for initialization
	void Start ()
    {
        startingPosition = transform.localPosition;
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + startingDepth, transform.localPosition.z);
    }

    void Update ()
    {
        delayInSeconds -= Time.deltaTime;
        if (delayInSeconds <= 0)
        {
            // MoveTowards never overshoots, so the position reaches the start exactly and only
            // this component is destroyed, not the object; with depth -3 and speed 8 the rise
            // takes about 0.375 seconds.
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, startingPosition, speed * Time.deltaTime);
            if (transform.localPosition == startingPosition)
                Destroy(this);
        }
    }
}

/*
 * Gives the object a random turn of 0 to 360 degrees about the vertical axis when it starts.
 */
using UnityEngine;

public class RotationRandomizer : MonoBehaviour
{
	void Start()
	{
		transform.Rotate(0, Random.value * 360, 0);
	}
}

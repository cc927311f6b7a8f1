/*
 * Leaves the object active with probability percentage when it starts; 0.5 keeps about half such
 * objects visible.
 */
using UnityEngine;

public class VisibilityRandomizer : MonoBehaviour
{
	public float percentage = 0.5f;

	void Start()
	{
		gameObject.SetActive(Random.value < percentage);
	}
}

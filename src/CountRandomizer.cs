using UnityEngine;

public class CountRandomizer : MonoBehaviour
{
	public int minCount = 0;
	public int maxCount = -1;

	void Start()
	{
		// get rid of field elements
		for (int i = 0; i < transform.childCount; i++)
			transform.GetChild(i).gameObject.SetActive(false);

		// -1 means no upper limit, capped below by the number of children.
		if (maxCount == -1)
			maxCount = int.MaxValue;

		// randomly select elements
		int count = Random.Range(minCount, Mathf.Min(transform.childCount, maxCount));
		// Draws until enough inactive children are hit; count is below the child count, so the
		// loop ends.
		while (count > 0)
		{
			int index = Random.Range(0, transform.childCount);
			var go = transform.GetChild(index).gameObject;
			if (!go.activeSelf)
			{
				go.SetActive(true);
				count--;
			}
		}
	}
}

using UnityEngine;

public class TentManager : MonoBehaviour
{
    private int currentCount = -1;

    private void Awake()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            // to create a nice effect, move random elements upwards (it doesn't make sense to do a complete shuffle)
            var go = transform.GetChild(Random.Range(0, transform.childCount)).gameObject;
            go.transform.SetAsFirstSibling();
        }
    }

    /// <summary>
    /// Shows the first newUnitsCount children and hides the rest; an unchanged count skips the
    /// work.
    /// </summary>
    private void SetUnits(int newUnitsCount)
    {
        if (newUnitsCount != currentCount)
        {
            currentCount = newUnitsCount;
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(i < currentCount);
            }
        }
    }
}

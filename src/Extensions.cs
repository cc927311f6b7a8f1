/*
 * Recursive tag search over a transform's descendants.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Extensions
{
    /// <summary>
    /// Depth-first search for a tag
    /// </summary>
    public static List<GameObject> FindObjectsWithTag(this Transform parent, string tag)
    {
        // The parent itself is never tested. Each match comes before its own descendants' matches,
        // in child order, and an empty list is returned when nothing matches.
        List<GameObject> taggedGameObjects = new List<GameObject>();

        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.tag == tag)
            {
                taggedGameObjects.Add(child.gameObject);
            }
            if (child.childCount > 0)
            {
                taggedGameObjects.AddRange(FindObjectsWithTag(child, tag));
            }
        }
        return taggedGameObjects;
    }
}

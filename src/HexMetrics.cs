/*
 * Hex size constants: innerRadius is outerRadius times √3/2, about 8.66 for 10. corners lists the
 * six corner offsets clockwise from the top seen from above, with the first repeated so loops can
 * read index i + 1.
 */
using UnityEngine;

public static class HexMetrics
{

	public const float outerRadius = 10f;
	public const float innerRadius = outerRadius * 0.866025404f;

    public static Vector3[] corners = {
        new Vector3(0f, 0f, outerRadius),
        new Vector3(innerRadius, 0f, 0.5f * outerRadius),
        new Vector3(innerRadius, 0f, -0.5f * outerRadius),
        new Vector3(0f, 0f, -outerRadius),
        new Vector3(-innerRadius, 0f, -0.5f * outerRadius),
        new Vector3(-innerRadius, 0f, 0.5f * outerRadius),
        new Vector3(0f, 0f, outerRadius)
    };	
}

/*
 * Cube coordinates for a hex grid: X and Z are stored and Y is derived, so the three always sum to
 * zero. The factory methods convert row-offset grid indices and world positions into this form,
 * and the string methods print all three components.
 */
using System;
using UnityEngine;

[Serializable]
public struct HexCoordinates
{
    [SerializeField]
    private int x, z;

    public HexCoordinates(int x, int z)
    {
        this.x = x;
        this.z = z;
    }

    public int X
    {
        get
        {
            return x;
        }
    }

    public int Z
    {
        get
        {
            return z;
        }
    }

    public int Y
    {
        get
        {
            return -X - Z;
        }
    }

    public static HexCoordinates FromOffsetCoordinates(int x, int z)
    {
        // Shifts X back by half the row index using integer division, so the columns of successive
        // rows run diagonally; offset (3, 4) becomes (1, 4).
        return new HexCoordinates(x - z / 2, z);
    }

    public static HexCoordinates FromPosition(Vector3 position)
    {
        // Measures x in whole hex widths, then shifts both x and y back by half a hex for every
        // row of height 1.5 outer radii, since each row moves along the diagonal.
        float x = position.x / (HexMetrics.innerRadius * 2f);
        float y = -x;

        float offset = position.z / (HexMetrics.outerRadius * 3f);
        x -= offset;
        y -= offset;

        int iX = Mathf.RoundToInt(x);
        int iY = Mathf.RoundToInt(y);
        int iZ = Mathf.RoundToInt(-x - y);

        // Rounding each component on its own can break the zero-sum rule. The component with the
        // largest rounding error is then rebuilt from the other two. If that is Y, nothing
        // changes, because only X and Z are kept.
        if (iX + iY + iZ != 0)
        {
            float dX = Mathf.Abs(x - iX);
            float dY = Mathf.Abs(y - iY);
            float dZ = Mathf.Abs(-x - y - iZ);

            if (dX > dY && dX > dZ)
            {
                iX = -iY - iZ;
            }
            else if (dZ > dY)
            {
                iZ = -iX - iY;
            }
        }

        return new HexCoordinates(iX, iZ);
    }

    public override string ToString()
    {
        return "(" + X.ToString() + ", " + Y.ToString() + ", " + Z.ToString() + ")";
    }

    public string ToStringOnSeparateLines()
    {
        return X.ToString() + "\n" + Y.ToString() + "\n" + Z.ToString();
    }
}

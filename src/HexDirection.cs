/// <summary>
/// The six neighbour directions of a hex, going clockwise from north-east.
/// </summary>
public enum HexDirection
{
    NE,
    E,
    SE,
    SW,
    W,
    NW
}

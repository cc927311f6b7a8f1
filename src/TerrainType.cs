/// <summary>
/// Cell terrains; the generator assigns only the first three.
/// </summary>
public enum TerrainType
{
    PLAIN,
    MOUNTAIN,
    WATER,
    NOT_SET
}

/// <summary>
/// Returns the opposite of a six-value hex direction by shifting its integer value three steps.
/// </summary>
public static class HexDirectionExtensions
{
    public static HexDirection Opposite(this HexDirection direction)
    {
        return (int)direction < 3 ? (direction + 3) : (direction - 3);
    }
}

/// <summary>
/// Enums for difficulty, map size and AI speed; MapSize's order sets the generated side length.
/// </summary>
public class GameConstants
{
    public enum DifficultyLevel
    {
        EASY,
        NORMAL,
        HARD
    }

    public enum MapSize
    {
        SMALL,
        MEDIUM,
        LARGE
    }

    public enum AISpeed
    {
        SLOW,
        NORMAL,
        FAST
    }
}

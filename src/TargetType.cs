/// <summary>
/// Kinds of move a cell can offer as a target; NONE means none.
/// </summary>
public enum TargetType
{
    NONE,
    ATTACK,
    OCCUPY,
    TRANSFER,
    REINFORCE,
    BUILD_FORT
}

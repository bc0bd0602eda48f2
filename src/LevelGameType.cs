/// <summary>
/// Level game kinds with fixed numbers: memory, find and selection.
/// </summary>
public enum LevelGameType
{
    Memory = 0,
    Find = 1,
    Selection = 2
}

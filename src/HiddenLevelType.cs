/// <summary>
/// Hidden level kinds; Poster has the fixed value 2.
/// </summary>
public enum HiddenLevelType
{
    Poster = 2
}

/// <summary>
/// Two moods a character can have: normal or depression.
/// </summary>
public enum CharacterMood
{
    Normal,
    Depression
}

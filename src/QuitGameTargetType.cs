/// <summary>
/// Two destinations when quitting a game: home or the list.
/// </summary>
public enum QuitGameTargetType
{
    GoHome,
    GoToList
}

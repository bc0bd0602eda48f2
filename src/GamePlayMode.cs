/// <summary>
/// Play modes; only Normal is defined.
/// </summary>
public enum GamePlayMode
{
    Normal
}

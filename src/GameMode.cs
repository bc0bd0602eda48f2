/// <summary>
/// The game modes the code tells apart: normal and battle.
/// </summary>
public enum GameMode
{
    Normal,
    Battle
}

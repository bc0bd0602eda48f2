/// <summary>
/// Horizontal direction a character moves: left to right or right to left.
/// </summary>
public enum CharacterMoveDirection
{
    LeftToRight,
    RightToLeft
}

/// <summary>
/// Two horizontal directions for a move: Left and Right.
/// </summary>
public enum MoveDirection
{
    Left,
    Right
}

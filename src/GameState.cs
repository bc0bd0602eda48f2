/// <summary>
/// Game states: none, ready, pause and game over.
/// </summary>
public enum GameState
{
    None,
    Ready,
    Pause,
    GameOver
}

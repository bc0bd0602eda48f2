/// <summary>
/// Three outcomes of a match check: correct, wrong, or out of bounds.
/// </summary>
public enum NewModeMatchResult
{
    Correct,
    Wrong,
    OutOfBounds
}

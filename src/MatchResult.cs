/// <summary>
/// Result of a match attempt: correct, wrong or already matched.
/// </summary>
public enum MatchResult
{
    Correct,
    Wrong,
    AlreadyMatched
}

/// <summary>
/// Challenge kinds with fixed numbers: diminishing, timing and hide.
/// </summary>
public enum ChallengeType
{
    Diminishing = 0,
    Timing = 1,
    Hide = 2
}

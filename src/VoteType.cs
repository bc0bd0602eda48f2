/// <summary>
/// Vote kinds are numbered from 1, so default(VoteType) names neither.
/// </summary>
public enum VoteType
{
    PlayCount = 1,
    Like = 2
}

/// <summary>
/// Online play kinds; the seek and tutorial-try dialogs set CommonLevle before starting a battle.
/// </summary>
public enum OnlineType
{
    CommonLevle,
    ChallengeLevel
}

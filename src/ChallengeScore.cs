/// <summary>
/// Holds the current, best and reward scores; the reward counts as achieved once Score reaches
/// RewardScore.
/// </summary>
public class ChallengeScore
{
    public int Score { get; set; }
    public int BestScore { get; set; }
    public int RewardScore { get; set; }

    public bool IsAchievedReward()
    {
        return Score >= RewardScore;
    }
}

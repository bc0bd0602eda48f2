/// <summary>
/// Progress and target count for one quest type; the quest is complete once Progress reaches
/// TargetCount.
/// </summary>
public class DailyQuest
{
    public QuestType Type;
    public int TargetCount;
    public int Progress;

    public bool IsCompleted => Progress >= TargetCount;
}

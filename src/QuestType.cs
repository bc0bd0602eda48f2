/// <summary>
/// An enum with no members, so it defines no named values.
/// </summary>
public enum QuestType
{
}

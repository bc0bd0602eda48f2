/// <summary>
/// Holds two public integers, level and times, with no behaviour of its own.
/// </summary>
public class AdMultipleInfo
{
    public int level;
    public int times;
}

/// <summary>
/// Data for the time-out dialog, set once by the constructor, plus PlayHintOnFail, which defaults
/// to false and can be set later.
/// </summary>
public class TimeOutDialogContext : DialogContext
{
    public int Chapter { get; private set; }
    public bool IsStart { get; private set; }
    public ChapterInfo ChapterInfo { get; private set; }
    public bool PlayHintOnFail { get; set; } = false;

    public TimeOutDialogContext(int chapter, bool isStart, ChapterInfo chapterInfo) : base()
    {
        Chapter = chapter;
        IsStart = isStart;
        ChapterInfo = chapterInfo;
    }
}

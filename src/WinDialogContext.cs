/// <summary>
/// Holds values for a dialog, set only by the constructor since every setter is private: chapter
/// and level, a FloatVideoAd, an InHouseAdLargeImg, the first-pass and chapter-end flags, and
/// optionally a ChapterInfo and the new-mode flag, which default to null and false.
/// </summary>
public class WinDialogContext : DialogContext
{
    public int Chapter { get; private set; }
    public int Level { get; private set; }
    public FloatVideoAd FloatVideoAd { get; private set; }
    public bool IsFirstPass { get; private set; }
    public bool IsChapterEnd { get; private set; }
    public InHouseAdLargeImg InHouseAdLargeImg { get; private set; }
    public ChapterInfo ChapterInfo { get; private set; }
    public bool IsNewModeFinish { get; private set; }

    public WinDialogContext(int chapter, int level, FloatVideoAd floatVideoAd, bool isFirstPass, bool isChapterEnd, InHouseAdLargeImg inHouseAdLargeImg, ChapterInfo chapterInfo = null, bool isNewModeFinish = false) : base()
    {
        Chapter = chapter;
        Level = level;
        FloatVideoAd = floatVideoAd;
        IsFirstPass = isFirstPass;
        IsChapterEnd = isChapterEnd;
        InHouseAdLargeImg = inHouseAdLargeImg;
        ChapterInfo = chapterInfo;
        IsNewModeFinish = isNewModeFinish;
    }
}

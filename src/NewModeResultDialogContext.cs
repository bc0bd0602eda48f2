/// <summary>
/// Carries a level's outcome to the result dialog: the level, whether it was won, whether it is a
/// first failure and whether it belongs to a hidden chapter, which defaults to false.
/// </summary>
public class NewModeResultDialogContext : DialogContext
{
    public NewModeResultDialogContext(NewModeLevelInfo levelInfo, bool isWin, bool isFirstFailure, bool isHideChapter = false):base(null)
    {
        this.LevelInfo = levelInfo;
        IsWin = isWin;
        IsFirstFailure = isFirstFailure;
        this.IsHideChapter = isHideChapter;
    }

    public NewModeLevelInfo LevelInfo { get; private set; }

    public bool IsWin { get; private set; }

    public bool IsFirstFailure { get; private set; }

    public bool IsHideChapter { get; private set; }
}

/// <summary>
/// Input for the suspect dialog: the chapter whose clues are listed, and the win dialog's context.
/// </summary>
public class SuspectSelectionDialogContext : DialogContext
{
    public ChapterInfo ChapterInfo { get; set; }
    public WinDialogContext WinDialogContext { get; set; }
}

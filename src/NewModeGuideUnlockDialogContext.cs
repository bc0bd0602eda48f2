/*
 * Carries the story texture and chapter info from NewModeGuide to the unlock dialog. The
 * constructor sets both once.
 */
using UnityEngine;

public class NewModeGuideUnlockDialogContext : DialogContext
{
    public NewModeGuideUnlockDialogContext(Texture2D guideObject, ChapterInfo chapterInfo) : base(null)
    {
        this.GuideObject = guideObject;
        this.ChapterInfo = chapterInfo;
    }

    public Texture2D GuideObject { get; private set; }
    public ChapterInfo ChapterInfo { get; private set; }
}

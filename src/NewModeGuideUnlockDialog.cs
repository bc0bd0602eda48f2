/*
 * Dialog that shows the hidden chapter's picture and a hint about where its challenge levels open.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class NewModeGuideUnlockDialog : Dialog<NewModeGuideUnlockDialogContext>
{
    public RectTransform container;
    public Text text;
    public override void Show()
    {
        base.Show();

        this.container.GetComponentInChildren<RawImage>().texture = dialogContext.GuideObject;

        // Even chapter ids say the levels open at the end of this chapter, and odd ids say the end
        // of the next one.
        if (dialogContext.ChapterInfo.Id % 2 == 0 )
        {
            text.text = "Open challenge levels at the end of the chapter";
        }
        else
        {
            text.text = "Open challenge levels at the end of the next chapter";
        }
    }

    public void OnCloseClick()
    {
        Close();
    }

    protected override bool HandleBackEvent()
    {
        Close();
        return true;
    }
}

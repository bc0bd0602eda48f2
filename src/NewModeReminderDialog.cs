/*
 * Offers the hidden chapter tied to a chapter. Show fills the title and story image from the
 * context's ChapterInfo.HideChapterInfo and logs a show event. Cancel returns to the chapter list.
 * Play registers that hidden chapter with HideChapterManager and enters its level, then closes the
 * dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class NewModeReminderDialogContext : DialogContext {
	public NewModeReminderDialogContext(ChapterInfo chapterInfo):base(null) {
		this.ChapterInfo = chapterInfo;
	}

	public ChapterInfo ChapterInfo { get; set; }
}


public class NewModeReminderDialog : Dialog<NewModeReminderDialogContext> {
	public Text titleText;
	public RawImage rawImage;
	public Image hiddenLevelMask;
	private Sequence tweener;
    public override void Show() {
        base.Show();
		titleText.text = dialogContext.ChapterInfo.HideChapterInfo.title;
		rawImage.texture = StoryAssetsManager.Instance.GetHideChapterStory(dialogContext.ChapterInfo.HideChapterInfo.id);
		FirebaseAnalyticsUtil.recordUserBehavior("Fd4_level_reminder_show");
    }

	private void ShowMaskAnim()
	{
		UnityUtil.SetAlpha(hiddenLevelMask, 0);
		hiddenLevelMask.rectTransform.DOScale(3, 0);
		hiddenLevelMask.gameObject.SetActive(true);
		tweener = DOTween.Sequence();
		tweener.AppendInterval(1);
		tweener.Insert(0.3f, DOTweenModuleUI.DOFade(hiddenLevelMask, 1, 1));
		tweener.Insert(0.3f, hiddenLevelMask.rectTransform.DOScale(1, 1)).SetEase(Ease.InCirc);
		tweener.SetUpdate(true);
	}

    /// <summary>
    /// Returns 0.6 in place of the base dialog's background alpha.
    /// </summary>
    protected override float GetBackgroundAlpha() {
        return 0.6f;
    }

	public void OnCancleClicked()
	{
		// The dialog is closed before navigating to the chapter list, and the close event is
		// logged last.
		Close();
		SceneNavigator.GotoChapterList(false);
		FirebaseAnalyticsUtil.recordUserBehavior("Fd4_level_reminder_close");
	}

	public void OnPlayClicked()
	{
		// SetHideChapter receives the hidden chapter's id and the order that HideChapterManager
		// reports for it. Both are set before GotoHideLevel is called, and the dialog closes only
		// afterwards.
		int chapterId = dialogContext.ChapterInfo.HideChapterInfo.id;
		int chapterOrder = HideChapterManager.Instance.GetChapterOrder(chapterId);
		HideChapterManager.Instance.SetHideChapter(chapterId, chapterOrder);
		HideChapterManager.Instance.GotoHideLevel();
		Close();
		FirebaseAnalyticsUtil.recordUserBehavior("Fd4_level_reminder_play");
	}
}

/*
 * Shows a hidden chapter's story picture with a progress bar and a lock on the chapter screen.
 * SetInfo stores the chapter data, works out finishLevel and picks one of several display states
 * from how far the player has got. AddStar redraws the bar later, and OnClickView opens either a
 * reminder dialog or an unlock dialog. Without a story texture for the hidden chapter, the guide
 * is hidden.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class NewModeGuide : MonoBehaviour
{
    public RectTransform container;
    public GameObject lockObject;

    public Image progress;
    public Text progressText;

    private int Chapter;
    private int Level;
    private ChapterInfo ChapterInfo;
    private LevelInfo LevelInfo;
    private HideChapterInfo HideChapterInfo;
    private bool IsShowHideChapter;
    private bool IsFirstPass;

    private UnityEngine.GameObject guideObject;

    /// <summary>
    /// Levels passed in the current chapter. A PassedLevel of 0 is read as the whole chapter, that
    /// is, LevelCount.
    /// </summary>
    private int finishLevel;

    private Texture2D texture;

    public void SetInfo(int chapter, int level, ChapterInfo chapterInfo, bool isShowHideChapter, bool isFirstPass)
	{
		this.Chapter = chapter;
		this.Level = level;
        this.ChapterInfo = chapterInfo;
        this.IsShowHideChapter = isShowHideChapter;
        this.IsFirstPass = isFirstPass;

        LevelInfo = LevelManager.Instance.GetLevelInfo(ChapterInfo, Level);
        // HideChapterInfo has to be non-null here, because its id is read just below.
        HideChapterInfo = chapterInfo.HideChapterInfo;

        finishLevel = LevelManager.Instance.PassedLevel;
        if (finishLevel == 0)
            finishLevel = ChapterInfo.LevelCount;

        texture = MonoSingleton<StoryAssetsManager>.Instance.GetHideChapterStory(HideChapterInfo.id);
        if (texture)
        {
            this.container.GetComponent<RawImage>().texture = texture;
            // The branches are checked in order and the first match decides the text. Chapters
            // already passed hide the guide.
            if (LevelManager.Instance.PassedChapter > Chapter)
            {
                gameObject.SetActive(false);
            }
            else if (isShowHideChapter && LevelManager.Instance.PassedChapter == Chapter)
            {
                // Example: with HideLevelCount 5, a first pass shows "4/5" at 0.8 fill with the
                // lock on. A later visit shows PLAY, full and unlocked.
                if (IsFirstPass)
                {
                    gameObject.SetActive(true);
                    this.progressText.text = string.Format("{0}/{1}", ChapterInfo.HideLevelCount - 1, ChapterInfo.HideLevelCount);
                    this.progress.fillAmount = (ChapterInfo.HideLevelCount - 1) * 1f / ChapterInfo.HideLevelCount * 1f;
                    this.lockObject.SetActive(true);
                }
                else
                {
                    gameObject.SetActive(true);
                    this.progressText.text = string.Format("{0}", "PLAY");
                    this.progress.fillAmount = 1f;
                    this.lockObject.SetActive(false);
                }
            }
            else if (IsFirstPass)
            {
                gameObject.SetActive(true);
                // Example: finishLevel 3, LastLevelCount 2 and HideLevelCount 6 give "4/6" and a
                // fill of about 0.67.
                this.progressText.text = string.Format("{0}/{1}", finishLevel + ChapterInfo.LastLevelCount - 1, ChapterInfo.HideLevelCount);
                this.progress.fillAmount = (finishLevel + ChapterInfo.LastLevelCount - 1) * 1f / ChapterInfo.HideLevelCount * 1f;
                this.lockObject.SetActive(!IsShowHideChapter);
            }
            else if (Chapter == LevelManager.Instance.PassedChapter)
            {
                gameObject.SetActive(true);
                // Here the count is PassedLevel plus the chapter's LevelCount, without the minus
                // one used on a first pass.
                this.progressText.text = string.Format("{0}/{1}", LevelManager.Instance.PassedLevel + ChapterInfo.LevelCount, ChapterInfo.HideLevelCount);
                this.progress.fillAmount = (LevelManager.Instance.PassedLevel + ChapterInfo.LevelCount) * 1f / ChapterInfo.HideLevelCount * 1f;
                this.lockObject.SetActive(!IsShowHideChapter);
            }
            else
            {
                gameObject.SetActive(true);
                // The same sum as the first-pass branch but without subtracting one. The lock
                // shows unless the hidden chapter is on display.
                this.progressText.text = string.Format("{0}/{1}", finishLevel + ChapterInfo.LastLevelCount, ChapterInfo.HideLevelCount);
                this.progress.fillAmount = (finishLevel + ChapterInfo.LastLevelCount) * 1f / ChapterInfo.HideLevelCount * 1f;
                this.lockObject.SetActive(!IsShowHideChapter);
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void AddStar()
    {
        // Repeats either the PLAY state or the last branch of SetInfo, using finishLevel as
        // SetInfo computed it.
        if (IsShowHideChapter && LevelManager.Instance.PassedChapter == Chapter)
        {
            gameObject.SetActive(true);
            this.progressText.text = string.Format("{0}", "PLAY");
            this.progress.fillAmount = 1f;
            this.lockObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
            this.progressText.text = string.Format("{0}/{1}", finishLevel + ChapterInfo.LastLevelCount, ChapterInfo.HideLevelCount);
            this.progress.fillAmount = (finishLevel + ChapterInfo.LastLevelCount) * 1f / ChapterInfo.HideLevelCount * 1f;
            this.lockObject.SetActive(!IsShowHideChapter);
        }
    }

    public void OnClickView()
    {
        
        // The story texture is fetched again only to check that it exists. The unlock dialog gets
        // the copy that SetInfo cached.
        Texture2D story = MonoSingleton<StoryAssetsManager>.Instance.GetHideChapterStory(HideChapterInfo.id);
        if (story)
        {
            if (IsShowHideChapter)
            {
                DialogUtil.ShowDialogWithContext<NewModeReminderDialogContext>("NewModeReminderDialog", new NewModeReminderDialogContext(ChapterInfo));
            }
            else
            {
                DialogUtil.ShowDialogWithContext<NewModeGuideUnlockDialogContext>("NewModeGuideUnlockDialog", new NewModeGuideUnlockDialogContext(texture, ChapterInfo));
            }
        }
    }
}

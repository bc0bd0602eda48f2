/*
 * Shows a chapter's case file either when the chapter starts or when it is finished, and routes
 * the player onward from it. The static Show packs the chapter, mode, delay and ad image into a
 * context and passes it to DialogUtil; the instance Show starts the base slide-in with that delay,
 * then Init sets the pre-animation state and SetContent fills the title and clue slots. When the
 * slide-in completes, OnShowAnimEnd stamps the finished case and starts the endless blink of the
 * continue button. Continue closes the dialog and then opens the win dialog or fires the resume
 * event, and back goes to the level list.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Case info dialog context
/// </summary>
public class CaseInfoDialogContext : DialogContext {

    public int Chapter { get; private set; }
    public bool IsStart { get; private set; }
    /// <summary>
    /// Left at 0 by the first constructor, so the base slide-in starts at once, because a delay of
    /// 0 or less skips the realtime timer.
    /// </summary>
    public float PlayDelay { get; private set; }
    /// <summary>
    /// Only used on the finished-chapter path, where it is handed on to the win dialog's context.
    /// </summary>
    public InHouseAdLargeImg InHouseAdLargeImg { get; private set; }

    public CaseInfoDialogContext(int chapter, bool isStart) : base() {
        Chapter = chapter;
        IsStart = isStart;
    }

    public CaseInfoDialogContext(int chapter, bool isStart, float playDelay) : base() {
        Chapter = chapter;
        IsStart = isStart;
        PlayDelay = playDelay;
    }

    public CaseInfoDialogContext(int chapter, bool isStart, float playDelay, InHouseAdLargeImg inHouseAdLargeImg) : base() {
        Chapter = chapter;
        IsStart = isStart;
        PlayDelay = playDelay;
        InHouseAdLargeImg = inHouseAdLargeImg;
    }
}

/// <summary>
/// Case info dialog controller
/// </summary>
public class CaseInfoDialog : Dialog<CaseInfoDialogContext> {

    [SerializeField]
    public Image topBanner;
    [SerializeField]
    public Image fileCover;
    [SerializeField]
    public Text tile;
    [SerializeField]
    public GameObject mission;
    [SerializeField]
    public Text caseClosed;
    [SerializeField]
    public Image passed;
    [SerializeField]
    public Button continueButton;
    [SerializeField]
    public Sprite doneBackgroundSprite;
    [SerializeField]
    public Image[] cluesImages;
    [SerializeField]
    public Sprite[] clueEmptySprites;

    // chapter info
    private ChapterInfo chapterInfo;

    /// <summary>
    /// Show the dialog with specified chapter and isStart.
    /// </summary>
    /// <param name="chapter">Chapter.</param>
    /// <param name="isStart">If set to <c>true</c> is start.</param>
    public static void Show(int chapter, bool isStart, float delay, InHouseAdLargeImg inHouseAdLargeImg) {
        CaseInfoDialogContext context = new CaseInfoDialogContext(chapter, isStart, delay, inHouseAdLargeImg);
        DialogUtil.ShowDialogWithContext("CaseInfoDialog", context);
    }

    /// <summary>
    /// Show this instance.
    /// </summary>
    public override void Show() {
        base.Show(() => {
            OnShowAnimEnd();
        }, dialogContext.PlayDelay);

        // Runs after base.Show has queued the slide-in, so the values set here are what the
        // slide-in and OnShowAnimEnd start from.
        Init();

        SetContent();
    }

    /// <summary>
    /// Sets the content.
    /// </summary>
    private void SetContent() {
        if (dialogContext.IsStart) {
            mission.SetActive(true);
            caseClosed.gameObject.SetActive(false);
            topBanner.gameObject.SetActive(false);
        } else {
            mission.SetActive(false);
            caseClosed.gameObject.SetActive(true);
            topBanner.gameObject.SetActive(true);

            fileCover.sprite = doneBackgroundSprite;
            // On the finished path the stamp is already active from Init; this activates it again
            // two seconds after the content is set.
            Timer.Schedule(2, () => {
                passed.gameObject.SetActive(true);
            }, this);
        }

        chapterInfo = LevelManager.Instance.GetChapter(dialogContext.Chapter);
        if (chapterInfo != null) {
            tile.text = chapterInfo.Title.ToUpper();
            // One counter runs across all levels, so the clues fill the fixed slots in level
            // order. For example, 3 levels of 2 clues and 8 slots fill slots 0 to 5 and leave 6
            // and 7 for the empty sprite.
            int cluesIndex = 0;
            for (int i = 0; i < chapterInfo.LevelList.Length; i++) {
                LevelInfo levelInfo = chapterInfo.LevelList[i];
                // Stops both at the end of this level's clues and when the slots run out, so extra
                // clues are dropped and never index past the array.
                for (int j = 0; j < levelInfo.Clues.Length && cluesIndex < cluesImages.Length; cluesIndex++, j++) {
                    cluesImages[cluesIndex].sprite = levelInfo.Clues[j].GetSprite();

                    if (dialogContext.IsStart) {
                        // On the start path every filled clue icon is tinted with black and the
                        // 0.67 value; finished chapters keep the sprite's own colour.
                        UnityUtil.SetColor(cluesImages[cluesIndex], Color.black, 0.67f);
                    }
                }
            }
            if (cluesIndex < cluesImages.Length) {
                for (int i = cluesIndex; i < cluesImages.Length; i++) {
                    // clueEmptySprites needs at least two entries: index 0 is used at chapter
                    // start and index 1 when the chapter is finished.
                    cluesImages[i].sprite = dialogContext.IsStart? clueEmptySprites[0] : clueEmptySprites[1];
                    RectTransform clueRect = cluesImages[i].GetComponent<RectTransform>();
                    // Each empty slot grows by 70 by 50 on top of its current size, which happens
                    // once per Show because SetContent runs once.
                    clueRect.sizeDelta = clueRect.sizeDelta + new Vector2(70, 50);
                }
            }
        }
    }

    /// <summary>
    /// Init this instance.
    /// </summary>
    public void Init() {
        if (dialogContext.IsStart) {
            UnityUtil.SetAlpha(background, 1f);
        } else {
            // The stamp is made visible but transparent and three times larger here, so
            // OnShowAnimEnd can shrink it to 1 while fading it in.
            passed.gameObject.SetActive(true);
            UnityUtil.SetAlpha(passed, 0);
            passed.transform.localScale = new Vector2(3f, 3f);
        }
    }

    /// <summary>
    /// Raises the show anim end event.
    /// </summary>
    private void OnShowAnimEnd() {
        if (!dialogContext.IsStart) {
            Sequence sequence = DOTween.Sequence();
            // Join makes the fade run alongside the 0.1 second shrink instead of after it.
            sequence.Append(passed.transform.DOScale(1f, 0.1f).SetEase(Ease.Flash));
            sequence.Join(passed.DOFade(1, 0.01f).SetEase(Ease.Flash));
        }

        BlinkContinueButton();
    }

    /// <summary>
    /// Needs a CanvasGroup on the continue button. One cycle fades to 1 over 1s, holds 0.2s, fades
    /// to 0.1 over 1s and holds 0.2s, so a loop takes 2.4s. SetLoops(-1) repeats it without end,
    /// and SetUpdate(true) keeps it running when the time scale is 0.
    /// </summary>
    private void BlinkContinueButton() {
        CanvasGroup canvasGroup = continueButton.GetComponent<CanvasGroup>();
        Sequence sequence = DOTween.Sequence();
        sequence.Append(canvasGroup.DOFade(1, 1f));
        sequence.AppendInterval(0.2f);
        sequence.Append(canvasGroup.DOFade(0.1f, 1f));
        sequence.AppendInterval(0.2f);
        sequence.SetLoops(-1);
        sequence.SetUpdate(true);
    }

    /// <summary>
    /// Raises the continue click event.
    /// </summary>
    public void OnContinueClick() {
        Close(() => {
            // Runs inside the close callback, so the next dialog or the resume event comes only
            // after the slide-out has finished.
            if (!dialogContext.IsStart) {
                // win
                DialogUtil.ShowDialogWithContext("WinDialog", new WinDialogContext(chapterInfo.Id, chapterInfo.LevelList.Length, null, true, false, dialogContext.InHouseAdLargeImg));
                FirebaseAnalyticsUtil.recordUserBehavior("Chapter_finish");
            } else {
                // resume
                GameEvents.GameResumeEvent.Invoke();
                FirebaseAnalyticsUtil.recordUserBehavior("Chapter_contine");
            }
        });
    }

    /// <summary>
    /// Handles the back event.
    /// </summary>
    /// <returns>true</returns>
    protected override bool HandleBackEvent() {
        OnLevelListClicked();
        // Returning true makes Dialog.TryCloseDialog stop there, so it neither pops nor closes
        // this dialog; leaving the dialog goes only through the level-list scene change.
        return true;
    }

    /// <summary>
    /// Raises the level list clicked event.
    /// </summary>
    public void OnLevelListClicked() {
        SceneNavigator.GotoLevelList();
        SoundManager.ClickSound();
    }
}

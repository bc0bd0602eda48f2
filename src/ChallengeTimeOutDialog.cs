/*
 * Handles the end of a challenge's time limit with score display and several exits: buy 60 seconds
 * for 200 coins, watch a rewarded video for 60 seconds, claim a heart reward, share to revive,
 * retry, go home or go to the failure dialog. Show fills the labels and subscribes three ad
 * events, and OnDestroy, reached when Close destroys the object, removes them. The video path uses
 * two flags: clicking sets isClickVideoBtn, the reward event sets isRewarded, and the closed event
 * grants time only if the reward came first, then clears both. Most exits close the dialog first
 * and act in the close callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeTimeOutDialogContext : DialogContext
{
    public int Chapter { get; private set; }
    public bool IsStart { get; private set; }
    /// <summary>
    /// False by default, which keeps the revive button hidden.
    /// </summary>
    public bool CanRevive { get; set; } = false;
    public bool PlayHintOnFail { get; set; } = false;
    /// <summary>
    /// Called without a null check, so it must be set whenever the reward button can appear.
    /// </summary>
    public Action<Vector3> RewardCallBack { get; set; }
    /// <summary>
    /// Read in Show with no null check, so every caller must supply it.
    /// </summary>
    public ChallengeScore ChallengeScore { get; set; }

    public ChallengeTimeOutDialogContext(int chapter) : base()
    {
        Chapter = chapter;
    }
}

public class ChallengeTimeOutDialog : Dialog<ChallengeTimeOutDialogContext>
{
    public GameObject consumeCoinButton;
    public RewardedVideoButton videoButton;
    public Text scoreText;
    public Text bestScore;
    public Button rewardBtn;
    public Button reviveBtn;
    public Transform heartImage;

    private ChapterInfo chapterInfo;

    private bool isRewarded = false;
    private bool isClickVideoBtn = false;
    /// <summary>
    /// Lets the share-to-revive path run only once per dialog.
    /// </summary>
    private bool hasShared = false;

    public override void Show()
    {
        base.Show();
        // The reward is offered only while hearts are below the maximum and the score has earned
        // it. The listener is added inside Show, so it is attached once per Show.
        if (WalletManager.Instance.Hearts < WalletManager.MaxHearts && dialogContext.ChallengeScore.IsAchievedReward())
        {
            rewardBtn.gameObject.SetActive(true);
            rewardBtn.onClick.AddListener(OnRewardClick);
        }
        else
        {
            rewardBtn.gameObject.SetActive(false);
        }
        reviveBtn.gameObject.SetActive(dialogContext.CanRevive);
        scoreText.text = dialogContext.ChallengeScore.Score.ToString();
        // Appends the best score to whatever text the label already holds, and the report below
        // sends that combined text.
        bestScore.text += dialogContext.ChallengeScore.BestScore;
        chapterInfo = LevelManager.Instance.GetChapter(dialogContext.Chapter);
        // These three subscriptions must be matched by the removals in OnDestroy, or the handlers
        // would still fire after the dialog is gone.
        Reg.EventDispatcher.AddEventListener<AppEvent<string>>("moreTimeVideoRewarded", OnVideoRewarded);
        Reg.EventDispatcher.AddEventListener<AppEvent>("moreTimeVideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.AddEventListener<AppEvent>("moreTimeVideoClosed", OnVideoClosed);

        PlatformUtils.ReportEvent("challenge", ((int)ChallengeController.challengeType).ToString(), $"{scoreText.text}_{bestScore.text}");
    }

    private void OnDestroy() {
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("moreTimeVideoRewarded", OnVideoRewarded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("moreTimeVideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("moreTimeVideoClosed", OnVideoClosed);
    }

    protected override float GetBackgroundAlpha()
    {
        // A lighter dim than the base default of 0.86.
        return 0.6f;
    }

    public void OnCloseClick()
    {
        Close(()=> {
            SceneNavigator.GotoChallenge();
        });
    }

    public void OnAddTime()
    {
        // 200 coins buy 60 seconds, which are added by the event only after the slide-out. Without
        // enough coins the shop opens on top and this dialog stays.
        if (WalletManager.Instance.Coins >= 200)
        {
            WalletManager.Instance.ConsumeCoins(200);
            PlatformUtils.ReportEvent("spent_coin", "timeout_add_time", 200.ToString());

            Close(() =>
            {
                GameEvents.GameAddTimeEvent.Invoke(60);
            });
        }
        else
        {
            DialogUtil.ShowDialog("ShopDialog");
        }
    }

    public void OnWatchAdClicked() {
        // Blocks a second ad while one is open; the flag is cleared in OnVideoClosed. If no ad is
        // loaded, nothing happens and the flag stays false.
        if (isClickVideoBtn) {
            return;
        }
        if (AppRewardAd.MoreTime.IsLoadedWhenShow()) {
            AppRewardAd.MoreTime.ShowAd();
            isClickVideoBtn = true;
        }
    }

    protected override bool HandleBackEvent()
    {
        return true;
    }

    public void GoToFailDialog()
    {
        SoundManager.ClickSound();
        // The hint ad is tried only when the context asks for it, but the failure dialog opens in
        // either case, on top of this one.
        if (dialogContext.PlayHintOnFail && AppRewardAd.Hint.IsLoadedWhenShow())
        {
            AppRewardAd.Hint.ShowAd();
        }
        DialogUtil.ShowDialogWithContext("FailureDialog", new FailureDialogContext
        {
            StoryId = chapterInfo.StoryId,
            ChallengeScore = dialogContext.ChallengeScore
        });
    }

    private void OnVideoLoaded(AppEvent evt) {
        videoButton.ShowLoading(false);
    }

    private void OnVideoRewarded(AppEvent<string> evt) {
        isRewarded = true;
    }

    private void OnVideoClosed(AppEvent evt) {
        isClickVideoBtn = false;
        // Time is granted only if the reward event arrived before the close, so closing an ad
        // early just resets the state.
        if (isRewarded) {
            Close(()=> {
                GameEvents.GameAddTimeEvent.Invoke(60);
            });
        }
        isRewarded = false;
        // Shows the loading state on the button while the next ad is not loaded yet.
        videoButton.ShowLoading(!AppRewardAd.MoreTime.IsLoadedWhenShow());
    }

    private void OnRewardClick() {
        // The button is disabled and hidden before the callback runs, so the reward cannot be
        // claimed twice.
        rewardBtn.interactable = false;
        rewardBtn.gameObject.SetActive(false);
        dialogContext.RewardCallBack(rewardBtn.transform.position);
    }

    public void OnReviveButtonClick()
    {
        if (hasShared)
        {
            return;
        }
        hasShared = true;
        PlatformUtils.ShareContent($"I got {dialogContext.ChallengeScore.Score} score on the 'Find The Differences - Her Secret' challenge, come and beat me. ");
        // Waits one second after starting the share, then closes, and only then fires the revive
        // event.
        Timer.Schedule(1f, () =>
        {
            Close(()=> {
                GameEvents.ChallengeReviveEvent.Invoke();
            });
        }, this);
    }

    public void OnHomeClick()
    {
        Close(()=> {
            SceneNavigator.GoHome();
        });
    }

    public void OnRetryClick()
    {
        Close(()=> {
            SceneNavigator.GotoChallenge();
        });
    }
}

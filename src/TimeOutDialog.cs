/// <summary>
/// Time-out dialog offering three ways on: pay 200 coins, watch a MoreTime rewarded ad, or go to
/// failure. Both paid paths close the dialog and then raise GameAddTimeEvent with
/// BottomBar.ADD_TIME_ON_FAIL; with too few coins the shop opens instead. The ad flow runs on
/// dispatcher events subscribed in Show and removed in OnDestroy. Loaded hides the button's
/// spinner, rewarded sets isRewarded, and closed grants time only if the reward came first, then
/// resets the flags. isClickVideoBtn stops a second ad start until the ad closes. Going to failure
/// may first show a Hint ad when the context asks.
/// </summary>
public class TimeOutDialog : Dialog<TimeOutDialogContext>
{
    public RewardedVideoButton videoButton;

    private bool isRewarded = false;
    private bool isClickVideoBtn = false;

    public override void Show()
    {
        base.Show();
        bool isVideoLoaded = AppRewardAd.MoreTime.IsLoadedWhenShow();
        videoButton.ShowLoading(!isVideoLoaded);
        if (!isVideoLoaded)
        {
            AppRewardAd.MoreTime.LoadAd();
        }
        Reg.EventDispatcher.AddEventListener<AppEvent<string>>("moreTimeVideoRewarded", OnVideoRewarded);
        Reg.EventDispatcher.AddEventListener<AppEvent>("moreTimeVideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.AddEventListener<AppEvent>("moreTimeVideoClosed", OnVideoClosed);
    }

    private void OnDestroy()
    {
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("moreTimeVideoRewarded", OnVideoRewarded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("moreTimeVideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("moreTimeVideoClosed", OnVideoClosed);
    }

    protected override bool HandleBackEvent()
    {
        return true;
    }

    public void OnAddTime()
    {
        if (WalletManager.Instance.Coins >= 200)
        {
            WalletManager.Instance.ConsumeCoins(200);
            PlatformUtils.ReportEvent("spent_coin", "timeout_add_time", 200.ToString());

            Close(() =>
            {
                GameEvents.GameAddTimeEvent.Invoke(BottomBar.ADD_TIME_ON_FAIL);
            });
        }
        else
        {
            DialogUtil.ShowDialog("ShopDialog");
        }
    }

    public void OnWatchAdClicked()
    {
        if (isClickVideoBtn)
        {
            return;
        }
        if (AppRewardAd.MoreTime.IsLoadedWhenShow())
        {
            AppRewardAd.MoreTime.ShowAd();
            isClickVideoBtn = true;
        }
    }

    public void GoToFailDialog()
    {
        Close(() =>
        {
            if (dialogContext.PlayHintOnFail && AppRewardAd.Hint.IsLoadedWhenShow())
            {
                AppRewardAd.Hint.ShowAd();
                FirebaseAnalyticsUtil.recordUserBehavior("Finish_hint_ad_play");
            }
            DialogUtil.ShowDialogWithContext<FailureDialogContext>("FailureDialog", new FailureDialogContext
            {
                StoryId = dialogContext.ChapterInfo.StoryId
            });
        });
    }

    private void OnVideoLoaded(AppEvent evt)
    {
        videoButton.ShowLoading(false);
    }

    private void OnVideoRewarded(AppEvent<string> evt)
    {
        isRewarded = true;
    }

    private void OnVideoClosed(AppEvent evt)
    {
        isClickVideoBtn = false;
        if (isRewarded)
        {
            Close(() =>
            {
                GameEvents.GameAddTimeEvent.Invoke(BottomBar.ADD_TIME_ON_FAIL);
            });
        }
        isRewarded = false;
        videoButton.ShowLoading(!AppRewardAd.MoreTime.IsLoadedWhenShow());
    }
}

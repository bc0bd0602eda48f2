/*
 * Ten-second relive offer: a progress bar drains while the player can watch a rewarded video or
 * pay 200 coins. Any ending raises ReliveTimerDialogResume with true only when the player neither
 * paid nor was rewarded. Video load, reward and close arrive as dispatcher events registered in
 * Start and removed on destroy; the flags record which path was taken so the events and the final
 * call can tell them apart.
 */
using static Reg;
using UnityEngine;
using UnityEngine.UI;

public class ReliveTimerDialogContext : DialogContext
{
}

public class ReliveTimerDialog : Dialog<ReliveTimerDialogContext>
{
    public const float TIME_OUT = 10f;
    
    [SerializeField] public Image progress;
    [SerializeField] public RewardedVideoButton continueButton;
    [SerializeField] public Button consumeButton;
    [SerializeField] public Text energyCostText;
    [SerializeField] public Text timerText;

    private float time;
    private bool isOver;
    private bool isClickVideoBtn;
    private bool isRewarded;
    private bool isConsume;
    
    void Start()
	{
        RegEvents();
        // With fewer than 200 coins the pay button starts disabled; OnConsumeClick checks the
        // balance again when tapped.
        if(WalletManager.Instance.Coins < 200)
            consumeButton.interactable = false;
        energyCostText.text = 200.ToString();
        int timeValue = ConfigController.GetLevelTime();
        // Bonus time is shown in whole minutes when it divides by 60: 120 shows "+2MIN", 90 shows
        // "+90s".
        if (timeValue % 60 == 0)
        {
            timerText.text = string.Format("+{0}MIN", timeValue / 60);
        }
        else
        {
            timerText.text = string.Format("+{0}s", timeValue);
        }
	}

    void Update()
    {
        if(isOver)
            return;
        time += Time.deltaTime;
        if (time < TIME_OUT)
        {
            // Fill falls linearly from 1 to 0: at 2.5 s it is 0.75.
            progress.fillAmount = 1 - time / TIME_OUT;
        }
        else
        {
            progress.fillAmount = 0;
            // isOver stops further updates so OnTimerEnd runs once.
            isOver = true;
            OnTimerEnd();
        }
    }

    void OnDestroy()
    {
        UnregEvents();
    }

    protected override bool HandleBackEvent()
    {
        return true;
    }

    public override void Show()
    {
        base.Show();
        OnSetContent();
    }

    private void OnSetContent()
    {
        // Without a loaded video the button shows its spinner and a load is requested;
        // OnVideoLoaded clears the spinner.
        bool isVideoLoaded = VideoController.Instance.IsLoaded(AppRewardAd.Relive);
        continueButton.ShowLoading(!isVideoLoaded);
        if(!isVideoLoaded)
            VideoController.Instance.LoadAd(AppRewardAd.Relive);
    }

    private void RegEvents()
    {
        EventDispatcher.AddEventListener<AppEvent<string>>("reliveVideoRewarded", OnVideoReward);
        EventDispatcher.AddEventListener<AppEvent>("reliveVideoLoaded", OnVideoLoaded);
        EventDispatcher.AddEventListener<AppEvent>("reliveVideoClosed", OnVideoClosed);
    }

    private void UnregEvents()
    {
        EventDispatcher.RemoveEventListener<AppEvent<string>>("reliveVideoRewarded", OnVideoReward);
        EventDispatcher.RemoveEventListener<AppEvent>("reliveVideoLoaded", OnVideoLoaded);
        EventDispatcher.RemoveEventListener<AppEvent>("reliveVideoClosed", OnVideoClosed);
    }

    public void OnContinueClick()
    {
        isClickVideoBtn = true;
        VideoController.Instance.TryLookVideo(AppRewardAd.Relive);
    }

    public void OnConsumeClick()
    {
        if (WalletManager.Instance.Coins >= 200)
        {
            isConsume = true;
            WalletManager.Instance.ConsumeCoins(200);
            PlatformUtils.ReportEvent("spent_coin", "relive_timeout", 200.ToString());
            Close(Relive);
        }
        else
        {
            PlatformUtils.ShowToast("Not enough money!");
        }
    }

    private void Relive()
    {
        OnClose();
    }

    public void OnTimerEnd()
    {
        Close(() =>
        {
            OnClose();
        });
    }

    public void OnCloseClick()
    {
        Close(() =>
        {
            OnClose();
        });
    }

    private void OnVideoReward(AppEvent<string> evt)
    {
        isRewarded = true;
    }

    private void OnVideoLoaded(AppEvent evt)
    {
        // The button is enabled only while the player has not tapped it and has not been rewarded.
        if (!isClickVideoBtn && !isRewarded)
        {
            continueButton.Button.interactable = true;
            continueButton.ShowLoading(false);
        }
    }
    /// <summary>
	/// 观看视频关闭
	/// </summary>
	/// <param name="evt"></param>
	private void OnVideoClosed(AppEvent evt)
    {
        // Rewarded: hide the button and close into the relive path. Otherwise the button is
        // disabled, so the video cannot be retried.
        if (isRewarded)
        {
            continueButton.gameObject.SetActive(false);
            Close(Relive);
        }
        else
        {
            continueButton.Button.interactable = false;
        }
    }

    protected void OnClose()
    {
        // Passes true only when neither the coin payment nor the video reward happened.
        GameEvents.ReliveTimerDialogResume.Invoke(!isConsume && !isRewarded);
    }
}

/*
 * Shows the player's lives: an unlimited panel when hearts are infinite or a timed infinite period
 * is running, otherwise a normal panel with the heart count and refill options. Show picks the
 * panel, subscribes to the relive rewarded-ad events and to energy changes, and sets up the free
 * or coin refill; OnDestroy removes the same subscriptions. A refill goes through WalletManager,
 * whose energy change event drives UpdateEnergyCount. A rewarded relive ad grants one heart when
 * it closes, reloads the current level and closes the dialog. Update runs the timed countdown once
 * Show has started it.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class EnergyDialog : Dialog
{
    public RectTransform heartGroup;
    public RectTransform buttonsGroup;
    public RewardedAdButton adButton;
    public Text energyText;
    public Text fillCountText;
    public Text fillCostText;
    public Image fillCoinsImg;
    public Text fillFreeText;
    public Text tipText;
    public Button coinButton;
    public Button videoButton;
    public Button closeButton;

    /// <summary>
    /// Set when the relive ad reports a reward and consumed in OnVideoClosed, so the heart is
    /// granted only after the ad has closed.
    /// </summary>
    private bool isRewarded;

    /// <summary>
    /// Blocks repeat taps on the video button while an ad is open; OnVideoClosed clears it.
    /// </summary>
    private bool isClickVideoBtn;
    
    // unlimited lives
    public RectTransform normalPanel;
    public RectTransform normalPanelBg;
    public RectTransform unlimitePanel;
    public Text countDownText;
    public Text descText;

    /// <summary>
    /// True only while the timed unlimited period started in Show is counting down; Update stops
    /// refreshing the text once it ends.
    /// </summary>
    private bool isInfinteLives;
    private float time;
    /// <summary>
    /// Read from prefs in Show; while true the next refill is free and the video button stays
    /// hidden.
    /// </summary>
    private bool isFirstTimeFillUp;

    /// <summary>
    /// Height removed from the normal panel background when lives are full; see
    /// SetHeightOnLivesIsFull.
    /// </summary>
    private float deltaHeight = 500;

    void Update()
    {
        if (isInfinteLives)
        {
            Debug.Log(time);
            // Remaining seconds are recomputed every frame from the stored end time rather than
            // counted down locally, so frame timing cannot drift the display.
            time = UserStrategy.GetInfiniteLifeEndTime() - Utils.TimeUtil.GetCurrentUnixTimeStamp();
            countDownText.text = Utils.TimeUtil.TimeFormatInMinSec((int)time);
            if (time <= 0)
            {
            
                // Only the countdown stops here; the unlimited panel stays visible as Show set it.
                isInfinteLives = false;
            }
        }
        
    }
    public override void Show ()
    {
        base.Show ();
        // Permanent unlimited lives take priority over a timed period; both hide the normal panel,
        // and only the timed case shows the countdown and starts Update.
        if (WalletManager.Instance.HeartsInfinite)
        {
            normalPanel.gameObject.SetActive(false);
            unlimitePanel.gameObject.SetActive(true);
            countDownText.gameObject.SetActive(false);
            descText.text = "You have unlimited lives";
        }
        else if (UserStrategy.IsInfiniteLifeTime())
        {
            normalPanel.gameObject.SetActive(false);
            unlimitePanel.gameObject.SetActive(true);
            countDownText.gameObject.SetActive(true);
            descText.text = "You have unlimited lives for";
            isInfinteLives = true;
        }
        else
        {
            normalPanel.gameObject.SetActive(true);
            unlimitePanel.gameObject.SetActive(false);
            
            // With no hearts the refill buttons are shown; with full hearts they are hidden and
            // the panel shrinks; counts in between leave the buttons group as it is.
            if (WalletManager.Instance.Hearts <= 0)
            {
                buttonsGroup.gameObject.SetActive(true);
            }
            else if (WalletManager.Instance.Hearts >= WalletManager.MaxHearts)
            {
                buttonsGroup.gameObject.SetActive(false);
                
                SetHeightOnLivesIsFull();
            }   
        }
        
      

        // These subscriptions are added on every Show and removed only in OnDestroy.
        Reg.EventDispatcher.AddEventListener<AppEvent<string>>("reliveVideoRewarded", OnVideoReward);
        Reg.EventDispatcher.AddEventListener<AppEvent>("reliveVideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.AddEventListener<AppEvent>("reliveVideoClosed", OnVideoClosed);


        GameEvents.EnergyChangeEvent.AddListener(UpdateEnergyCount);

        // If the relive ad is not ready, the button shows its loading state and a load starts;
        // OnVideoLoaded clears the loading state.
        if (AppRewardAd.Relive.IsLoadedWhenShow()) 
        {
            adButton.ShowLoading(false);
        } else 
        {
            adButton.ShowLoading(true);
            AppRewardAd.Relive.LoadAd();
        }

        if (WalletManager.Instance.Hearts == 0)
        {
            FirebaseAnalyticsUtil.recordUserBehavior("Live_empty_show");   
        }
        else
        {
            FirebaseAnalyticsUtil.recordUserBehavior("Live_status_show");   
        }

        // The first refill defaults to free until OnRefillClicked clears this pref; while free,
        // the cost, coin icon and video button are hidden and the free label is shown.
        isFirstTimeFillUp = CPlayerPrefs.GetBool ("lives_fill_up_first_time", true);

        fillCostText.gameObject.SetActive (!isFirstTimeFillUp);
        fillCoinsImg.gameObject.SetActive (!isFirstTimeFillUp);
        fillFreeText.gameObject.SetActive (isFirstTimeFillUp);
        videoButton.gameObject.SetActive (!isFirstTimeFillUp);
        // Runs last so the full-lives case can override the button states set above.
        UpdateEnergyCount(WalletManager.Instance.Hearts);
    }

    private void OnDestroy() {
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("reliveVideoRewarded", OnVideoReward);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("reliveVideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("reliveVideoClosed", OnVideoClosed);

        GameEvents.EnergyChangeEvent.RemoveListener(UpdateEnergyCount);
    }

    private void UpdateEnergyCount(int energy) {
        energyText.text = energy.ToString();
        // The fill amount and cost come from the wallet's current hearts, not the energy argument;
        // with two hearts missing the label reads +2 and the cost 400.
        fillCountText.text = string.Format("+{0}", WalletManager.MaxHearts - WalletManager.Instance.Hearts);
        fillCostText.text = GetCurrentCost().ToString();
        // Only the full case changes the buttons; lower counts leave them unchanged.
        if (energy == WalletManager.MaxHearts) {
            tipText.text = "LIVES ARE FULL";
            coinButton.gameObject.SetActive(false);
            videoButton.gameObject.SetActive(false);
            closeButton.gameObject.SetActive(true);
        }
    }

    private int GetCurrentCost() {
        // 200 coins per missing heart, so zero when hearts are at the maximum.
        return 200 * ( WalletManager.MaxHearts - WalletManager.Instance.Hearts);
    }

    private void OnVideoReward(AppEvent<string> evt)
    {
        this.isRewarded = true;
    }

    private void OnVideoLoaded(AppEvent evt) {
        adButton.ShowLoading(false);    
    }

    /// <summary>
    /// A reward grants one heart and reloads the current level; in every case the tap lock is
    /// released and the loading state follows whether another ad is loaded.
    /// </summary>
    private void OnVideoClosed(AppEvent evt) {
        if (this.isRewarded)
        {
            this.isRewarded = false;
            WalletManager.Instance.AddHearts(1);
            SceneNavigator.GotoLevel (LevelManager.Instance.CurrentChapter, LevelManager.Instance.CurrentLevel);
            Close();
        }

        isClickVideoBtn = false;
        adButton.ShowLoading(!AppRewardAd.Relive.IsLoaded());
    }

    public void OnVideoAdClicked () {
        
        // Ignore taps while an earlier ad is still open, and when no ad is ready to show.
        if (isClickVideoBtn)
        {
            return;
        }

        if (!AppRewardAd.Relive.IsLoadedWhenShow())
        {
            return;
        }

        isClickVideoBtn = true;
        AppRewardAd.Relive.ShowAd();
        FirebaseAnalyticsUtil.recordUserBehavior("Live_empty_btn_click");
    }

    public void OnRefillClicked () {
        // Does nothing when hearts are already full.
        if(!WalletManager.Instance.IsHeartsFull())
        {
            if (isFirstTimeFillUp) {
                // The free refill is marked used before the hearts are refilled.
                CPlayerPrefs.SetBool("lives_fill_up_first_time", false);
                WalletManager.Instance.RefillHearts();
            }
            else {
                // Without enough coins the shop opens and nothing is charged.
                if (WalletManager.Instance.Coins < GetCurrentCost()) {
                    DialogUtil.ShowDialog ("ShopDialog");
                    return;

                }
                // GetCurrentCost is called again for the charge and the report, both before
                // RefillHearts changes the heart count.
                WalletManager.Instance.ConsumeCoins (GetCurrentCost ());
                PlatformUtils.ReportEvent ("spent_coin", "refill_lives", GetCurrentCost ().ToString ());
                WalletManager.Instance.RefillHearts ();
                FirebaseAnalyticsUtil.recordUserBehavior("Live_empty_cost_1000");
            }
        }
    }

    public void SetHeightOnLivesIsFull()
    {
        // Shrinks the background by deltaHeight, raises it by half and lowers the panel by half:
        // with 500, height drops by 500, the background rises 250 and the panel falls 250; each
        // call subtracts again.
        normalPanelBg.sizeDelta = new Vector2(normalPanelBg.sizeDelta.x, normalPanelBg.sizeDelta.y - deltaHeight);
        
        var bgPosition = normalPanelBg.anchoredPosition;
        normalPanelBg.anchoredPosition = new Vector2(bgPosition.x, bgPosition.y + deltaHeight / 2);
        
        var panelPosition = normalPanel.anchoredPosition;
        normalPanel.anchoredPosition = new Vector2(panelPosition.x, panelPosition.y - deltaHeight / 2);
    }

    /// <summary>
    /// Close runs before the analytics call, so the logged event reflects the hearts at closing.
    /// </summary>
    public void OnCloseClicked () {
        Close();
        if (WalletManager.Instance.Hearts == 0)
        {
            FirebaseAnalyticsUtil.recordUserBehavior("Live_empty_close");   
        }
        else
        {
            FirebaseAnalyticsUtil.recordUserBehavior("Live_status_close");   
        }
    }
}

/*
 * Runs when a level is failed: Show plays the fail sound, registers energy and more-time ad
 * listeners, fades in the hearts and button, consumes one heart and opens the energy dialog when
 * none remain and lives are finite. Retry, back and extra-time buttons route to the hidden
 * chapter, challenge, level list, current level or a video. A rewarded more-time ad closes the
 * dialog, adds a heart back and raises the add-time event. Energy changes animate the old count
 * sliding away while the new one fades in. Listeners registered in Show are removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using DG.Tweening;

public class FailureDialogContext : DialogContext {
    public int StoryId { get; set; }
    public ChallengeScore ChallengeScore { get; set; }
}

public class FailureDialog : Dialog<FailureDialogContext>
{
    public Image btn1;
    public RawImage panelImage;
    public Image energyImg;
    public Text energyCount;
    public Text energyCountAnim;
    public RectTransform heartGroup;

    public GameObject infiniteImg;

    public Text titleText;
    [Header("Add More Time")]
    public GameObject addTime;
    public Button addTimeButton;
    public Image addTimeVideo;
    public Image addTimeLoading;
    /// <summary>
    /// Set by the more-time reward and consumed when that ad closes.
    /// </summary>
    private bool isRewarded;
    private bool isClickVideoBtn;

    public Button coinGroupButton;
    public Button energyGroupButton;

    public override void Show ()
    {
        base.Show ();

        SoundManager.FailSound();
        // Level music stops only when the quiet-music preference is off, which is its default.
        if(!CPlayerPrefs.GetBool("is_quiet_music",false))
        {
            SoundManager.StopLevelMusic();
        }
        RegEvents();
        // Only an exact 3:4 width-to-height ratio, such as 768 by 1024, moves the panel to y 195
        // and scales it to 90 percent.
        if (1.00f * Screen.width / Screen.height == 0.75f) {
            panel.GetComponent<RectTransform>().anchoredPosition = new Vector2(panel.GetComponent<RectTransform>().anchoredPosition.x, 195);
            panel.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        }
        energyCount.text = string.Format("{0}", WalletManager.Instance.Hearts);

        // Add more time
        bool couldLook = AppRewardAd.MoreTime.IsLoadedWhenShow();
        // The add-time button is usable only when the ad is already loaded; otherwise a loading
        // image replaces the video icon until OnVideoLoaded enables the button.
        addTimeButton.interactable = couldLook;
        addTimeLoading.gameObject.SetActive(!couldLook);
        addTimeVideo.gameObject.SetActive(couldLook);

        infiniteImg.gameObject.SetActive(WalletManager.Instance.IsHeartsInfinite());

        // Hearts and the button both start transparent; the hearts fade in at once, the button's
        // fade is scheduled 0.8 seconds later on a timer tied to this dialog.
        CustomUtil.SetGroupAlpha(heartGroup.gameObject, 0);
        CustomUtil.DoGroupFade(heartGroup.gameObject, 1f, 1f);
        CustomUtil.SetGroupAlpha(btn1.gameObject, 0);
        Timer.Schedule(0.8f, delegate {
            CustomUtil.DoGroupFade(btn1.gameObject, 1f, 0.3f);
        }, this);

        Animator animator = energyImg.GetComponent<Animator>();
        // With infinite hearts the energy image animation is turned off.
        if (animator && WalletManager.Instance.IsHeartsInfinite())
        {
            animator.enabled = false;
        }
        // One heart is consumed each time the dialog shows; at zero with finite hearts the energy
        // dialog opens over this one.
        int heartsLeft = WalletManager.Instance.ConsumeHeart();
        if(heartsLeft==0&&!WalletManager.Instance.IsHeartsInfinite())
        {
            DialogUtil.ShowDialog("EnergyDialog");
        }

        // Only stories with a positive id get a fail character; story 20 also gets a fixed title,
        // all others a random one.
        if (dialogContext.StoryId > 0) {
            ShowFailCharacter();
        }

        
        if(dialogContext.StoryId == 20)
        {
            titleText.text = "Oh no, we're almost discovered!";
        }
        else
        {
            titleText.text = LevelManager.Instance.GetRandomFailureTitle();
        }

        FirebaseAnalyticsUtil.recordUserBehavior("Timeisup_show");

        var eg = energyGroupButton.GetComponent<EnergyGroup>();
        if (eg != null)
        {
            eg.SetLogTag("Timeisup_head_live");
        }

        var cg = coinGroupButton.GetComponent<CoinGroup>();
        if (cg != null)
        {
            cg.SetLogTag("Timeisup_head_coins");
        }
      

    }
    
    private void ShowFailCharacter() {
        panelImage.texture = MonoSingleton<StoryAssetsManager>.Instance.GetStoryFailCharacter(dialogContext.StoryId);
        // Hide the image when the story has no fail texture; otherwise size it to the texture.
        if (panelImage.texture == null) {
            panelImage.gameObject.SetActive(false);
        } else {
            panelImage.SetNativeSize();
        }
    }

    void OnDestroy() 
    {
        UnRegEvents();
    }

    /// <summary>
    /// Back acts like the level-list button and reports the event as handled.
    /// </summary>
    protected override bool HandleBackEvent () 
    {
        this.OnLevelListClicked();
        return true;
    }

    public void OnLevelListClicked()
    {
        SceneNavigator.GotoChapterList(false);
        SoundManager.ClickSound();

        FirebaseAnalyticsUtil.recordUserBehavior("Timeisup_head_back");
    }

    public void OnTryAgain()
    {
        SoundManager.ClickSound();

        // Checked in order: hidden chapter, then challenge, then hearts; only the last path needs
        // a heart, and without one the energy dialog opens instead of the level.
        if (Singleton<HideChapterManager>.Instance.IsHideChapter()) {
            Singleton<HideChapterManager>.Instance.GotoHideLevel();
            return;
        }

        if (dialogContext.ChallengeScore != null)
        {
            SceneNavigator.GotoChallenge();
            return;
        }
        if (WalletManager.Instance.Hearts <= 0 && !WalletManager.Instance.IsHeartsInfinite())
        {
            DialogUtil.ShowDialog("EnergyDialog");
        }
        else
        {
            SceneNavigator.GotoLevel (LevelManager.Instance.CurrentChapter, LevelManager.Instance.CurrentLevel);
            FirebaseAnalyticsUtil.recordUserBehavior("Timeisup_retry");
        }
    }

    public void OnEnergyChange(int energy)
    {
        // After 0.6 seconds the old count moves to the overlay text, which slides to y -160 and
        // fades out over one second while the real count, set to the new value and made
        // transparent, fades in from 0.3 seconds into the sequence.
        Timer.Schedule(0.6f, delegate {
            energyCountAnim.text = energyCount.text;
            energyCountAnim.gameObject.SetActive(true);

            var str = string.Format("{0}", energy);
            energyCount.text = str;

            UnityUtil.SetAlpha(energyCount, 0);

            DOTween.Sequence()
            .Append(energyCountAnim.GetComponent<RectTransform>().DOAnchorPosY(-160, 1.00f).SetEase(Ease.OutCirc))
            .Join(energyCountAnim.DOFade(0f, 1f).SetEase(Ease.OutCirc))
            .Insert(0.300f, energyCount.DOFade(1f, 0.6f));
        }, this);




        // The infinite image is only switched on here, never off.
        if (WalletManager.Instance.IsHeartsInfinite())
        {
            infiniteImg.gameObject.SetActive(true);
        }
    }

    public void OnExtraTimeBtnClick()
    {
        // The ad is shown through VideoController; its result comes back through the more-time
        // events registered in RegEvents.
        VideoController.Instance.TryLookVideo(AppRewardAd.MoreTime);
    }

    private void RegEvents()
    {
        GameEvents.EnergyChangeEvent.AddListener(OnEnergyChange);
        Reg.EventDispatcher.AddEventListener<AppEvent<string>>("moreTimeVideoRewarded", OnVideoReward);
        Reg.EventDispatcher.AddEventListener<AppEvent>("moreTimeVideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.AddEventListener<AppEvent>("moreTimeVideoClosed", OnVideoClosed);
    }

    private void UnRegEvents()
    {
        GameEvents.EnergyChangeEvent.RemoveListener(OnEnergyChange);
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("moreTimeVideoRewarded", OnVideoReward);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("moreTimeVideoLoaded", OnVideoLoaded);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("moreTimeVideoClosed", OnVideoClosed);
    }

    

    private void OnVideoReward(AppEvent<string> evt)
    {
        this.isRewarded = true;
    }

    private void OnVideoLoaded(AppEvent evt)
    {
        // Re-enable the add-time button on load only when no ad is in progress or awaiting its
        // reward.
        if(!isClickVideoBtn && !isRewarded)
        {
            addTimeButton.interactable = true;
        }
    }

    private void OnVideoClosed(AppEvent evt)
    {
        // A reward closes the dialog, returns a heart and resumes with extra time; without a
        // reward nothing changes.
        if (this.isRewarded)
        {
            this.isRewarded = false;
            this.Close();
            WalletManager.Instance.AddHearts(1);
            GameEvents.GameAddTimeEvent.Invoke(BottomBar.ADD_TIME_ON_FAIL);
        }
      
       
    }
}

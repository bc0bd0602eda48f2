/*
 * Drives the home screen. On Start, a pending launch notification can send the player straight
 * into the current level; otherwise it starts music, tags the header wallet widgets for analytics,
 * grants a daily reward when due, and hides the buttons until the intro animation ends. OnAnimEnd
 * is subscribed to HomeAnimEndEvent for the object's lifetime and reveals the buttons with a fade.
 * The isChallengeBtnVisible flag is set by ChallengeLogic before anything else, and both
 * AnimObjsVisible and OnAnimEnd read it, so a disabled challenge button stays hidden. The button
 * handlers play a click, move to another scene and report analytics events.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HomeController : BaseController
{
    public Image logo;
    public Button coinGroupButton;
    public Button energyGroupButton;
    public Button settingsButton;
    public Button playButton;
    public Button onlineButton;
    public Button challengeButton;
    /// <summary>
    /// Only ChallengeLogic clears this flag, and it is never set back to true here. Showing the
    /// buttons therefore leaves the challenge button hidden once it has been disabled.
    /// </summary>
    private bool isChallengeBtnVisible = true;

    void Start()
    {
        // Runs first so the flag is settled before any later code shows the buttons.
        ChallengeLogic();
        // When a notification asks to enter the level, the rest of the home setup is skipped.
        // Hearts are refilled only when they are at zero or below, so the level can start.
        if (OnHandleNotification())
        {
            if (WalletManager.Instance.Hearts <= 0)
            {
                WalletManager.Instance.RefillHearts();
            }
            SceneNavigator.GotoLevel(LevelManager.Instance.CurrentChapter, LevelManager.Instance.CurrentLevel);
            AppRewardAd.Relive.LoadAd();
            return;
        }
        if (!CPlayerPrefs.GetBool("is_quiet_music", false))
        {
            SoundManager.PlayHomeMusic();
        }
        var energyGroup = energyGroupButton.GetComponent<EnergyGroup>();
        if (energyGroup != null) energyGroup.SetLogTag("Home_head_live");
        var coinGroup = coinGroupButton.GetComponent<CoinGroup>();
        if (coinGroup != null) coinGroup.SetLogTag("Home_head_coins");
        if (UserStrategy.ShouldGiveDailyReward())
        {
            RewardDialog.ShowReward(ConfigController.AdFreeUserRewardEveryDay);
            UserStrategy.RecordVIPRewardCoinssGotTime();
        }
        PlatformUtils.RequestNotificationOnLevelStart(LevelManager.Instance.GetDisplayLevel());
        AnimInit();
        Singleton<OnlineGameManager>.Instance.Clear();
        RegisterEvents();
        Singleton<HideChapterManager>.Instance.SetHideChapter(-1);
    }

    private void ChallengeLogic()
    {
        ChallengeType challengeType = (ChallengeType)ConfigController.GetChallengeTypeConfig();
        // The button is hidden when the configured type is Hide or when fewer than two chapters
        // are passed; for example, PassedChapter 1 hides it whatever the config says. Otherwise
        // the type is stored statically for ChallengeController and for the challenge click
        // report.
        if (challengeType == ChallengeType.Hide || LevelManager.Instance.PassedChapter < 2)
        {
            this.isChallengeBtnVisible = false;
            challengeButton.gameObject.SetActive(false);
            return;
        }

        ChallengeController.challengeType = challengeType;
    }

    /// <summary>
    /// Removing the listener stops the event from calling into this destroyed controller.
    /// </summary>
    void OnDestroy()
    {
        UnregisterEvents();
    }

    public void RegisterEvents()
    {
        GameEvents.HomeAnimEndEvent.AddListener(OnAnimEnd);
    }

    public void UnregisterEvents()
    {
        GameEvents.HomeAnimEndEvent.RemoveListener(OnAnimEnd);
    }

    /// <summary>
    /// Checks launch notifications in a fixed order and handles at most one per call. Each Reg flag
    /// marks its notification as consumed, so it is not handled again while that flag stays set.
    /// Hint, new-chapter and clue notifications return true to enter the level, and the hint case
    /// also grants one free hint. The unlimited-energy case returns false so the home screen stays,
    /// and after 1.2 seconds it shows the gift dialog and adds the infinite-life time. It is
    /// skipped when hearts are already infinite.
    /// </summary>
    bool OnHandleNotification()
    {
        bool shouldEnterLevel = false;
        if (!Reg.isHintNotifyHandled && PlatformUtils.IsFromHintNotify())
        {
            UserStrategy.AddFreeHint(1);
            Reg.isHintNotifyHandled = true;
            return true;
        }

        if (!Reg.isNewChapterNotifyHandled && PlatformUtils.IsFromNewChapterNotify())
        {
            Reg.isNewChapterNotifyHandled = true;
            return true;
        }

        if (!Reg.isUnlimitedEnergyNotifyHandled && PlatformUtils.IsFromUnlimitedEnergyNotify()
            && !WalletManager.Instance.IsHeartsInfinite())
        {
            Timer.Schedule(1.2f, () =>
            {
                DialogUtil.ShowDialogWithContext("GiftRemindDialog", new GiftRemindDialogContext(true, 10));
                UserStrategy.AddInfiniteLifeEndTime();
                return;
            }, this);
            Reg.isUnlimitedEnergyNotifyHandled = true;
            return false;
        }

        if (!Reg.isClueNotifyHandled && PlatformUtils.IsFromClueNotify())
        {
            Reg.isClueNotifyHandled = true;
            return true;
        }

        return shouldEnterLevel;
    }

    /// <summary>
    /// On the home screen, back opens the quit dialog instead of navigating away.
    /// </summary>
    protected override bool HandleBackEvent()
    {
        DialogUtil.ShowDialog("QuitDialog");
        return true;
    }

    public void OnSettingsClicked()
    {
        SoundManager.ClickSound();
        DialogUtil.ShowDialog("SettingDialog");
        FirebaseAnalyticsUtil.recordUserBehavior("Home_head_setting");
    }

    public void OnPlayButtonClicked()
    {
        Debug.Log("OnPlayButtonClicked");
        SoundManager.ClickSound();
        SoundManager.StopHomeMusic();
        // This route applies only in the test mode, to a player at chapter 1 level 1 with nothing
        // passed and hide_chapter_6 still 0. Such a player starts in hidden chapter 6 instead of
        // level 1.
        if(UserStrategy.IsChristmasPlayTestMode() && 
            LevelManager.Instance.CurrentLevel == 1 && 
            LevelManager.Instance.CurrentChapter == 1 && 
            LevelManager.Instance.PassedChapter == 0 && 
            LevelManager.Instance.PassedLevel == 0 && 
            CPlayerPrefs.GetInt("hide_chapter_6", 0) == 0 )
        {
            Singleton<HideChapterManager>.Instance.SetHideChapter(6);
            Singleton<HideChapterManager>.Instance.GotoHideLevel();
        }
        else
        {
            SceneNavigator.GotoLevel(LevelManager.Instance.CurrentChapter, LevelManager.Instance.CurrentLevel);
        }
        PlatformUtils.ReportEvent("home", "btn", "play");
        FirebaseAnalyticsUtil.recordUserBehavior("Home_start");
    }

    void OnCoinClicked()
    {
        DialogUtil.ShowDialog("ShopDialog");
    }

    public void OnChallengeClick()
    {
        SoundManager.ClickSound();
        SceneNavigator.GotoChallenge();
        // The event label carries the numeric challenge type, for example challenge_2.
        PlatformUtils.ReportEvent("home", "btn", "challenge_" + ((int)ChallengeController.challengeType));
    }

    public void OnPhotoBattleClick()
    {
        SoundManager.ClickSound();
        SceneNavigator.GotoBattleMain();
        PlatformUtils.ReportEvent("home", "btn", "online");
    }

    public void OnEditorClick()
    {
        SceneNavigator.GotoPhotoEditor();
    }

    public void OnSeekClick()
    {
        SeekLevelDialog.ShowDialog();
    }

    /// <summary>
    /// When the intro animation has not been displayed, the buttons are deactivated and set to zero
    /// alpha, so OnAnimEnd can fade them from 0 to 1. Otherwise they keep their scene state.
    /// </summary>
    void AnimInit()
    {

        if (!HomeAnim.isDisplayed)
        {
            AnimObjsVisible(false);

            CustomUtil.SetGroupAlpha(playButton.gameObject, 0f);
            CustomUtil.SetGroupAlpha(onlineButton.gameObject, 0f);
            CustomUtil.SetGroupAlpha(challengeButton.gameObject, 0f);
            CustomUtil.SetGroupAlpha(settingsButton.gameObject, 0f);
            CustomUtil.SetGroupAlpha(coinGroupButton.gameObject, 0f);
            CustomUtil.SetGroupAlpha(energyGroupButton.gameObject, 0f);
        }
    }

    void AnimObjsVisible(bool visible)
    {
        playButton.gameObject.SetActive(visible);
        onlineButton.gameObject.SetActive(visible);
        challengeButton.gameObject.SetActive(visible && isChallengeBtnVisible);
        settingsButton.gameObject.SetActive(visible);
        coinGroupButton.gameObject.SetActive(visible);
        energyGroupButton.gameObject.SetActive(visible);
    }

    /// <summary>
    /// Join starts every fade together with the first one, so all the buttons reach full alpha over
    /// 0.5 seconds. The challenge button is faded only when its flag allows it.
    /// </summary>
    public void OnAnimEnd()
    {
        AnimObjsVisible(true);
        var s = DOTween.Sequence();
        s.Append(CustomUtil.DoGroupFade(playButton.gameObject, 1f, 0.5f));
        s.Join(CustomUtil.DoGroupFade(onlineButton.gameObject, 1f, 0.5f));
        s.Join(CustomUtil.DoGroupFade(settingsButton.gameObject, 1f, 0.5f));
        s.Join(CustomUtil.DoGroupFade(coinGroupButton.gameObject, 1f, 0.5f));
        s.Join(CustomUtil.DoGroupFade(energyGroupButton.gameObject, 1f, 0.5f));
        if (isChallengeBtnVisible)
        {
            s.Join(CustomUtil.DoGroupFade(challengeButton.gameObject, 1f, 0.5f));
        }
    }
}

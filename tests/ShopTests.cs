/*
 * Exercises the screens that change coins, hearts, hints and settings: shop, settings, daily
 * chest, chapter reward, win-page video bonus, spin wheel, get-coins video, lives dialog, video
 * pause and analytics. Store answers are delivered by invoking PaymentController's non-public
 * callbacks by reflection, and video results by calling AndroidAdBridge's OnAdRewarded and
 * OnAdClosed with an ad id. No real billing or video takes part. The assertions assume a starting
 * balance of 100 coins and compare balances, Time.timeScale, PlayerPrefs keys and which dialogs
 * are live after a run of frames.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Shop, settings, daily and chapter rewards, the win page's video bonus and the spin.</summary>
public class ShopTests : GameTest
{
    /// <summary>
    /// Read from WalletManager on each use, so it always reflects the latest change.
    /// </summary>
    private static int Coins => WalletManager.Instance.Coins;

    private static int Hearts => WalletManager.Instance.Hearts;

    private static void Click(Component target)
    {
        // Clicks the first Button found among the target's children with a default (left-button)
        // event. Unity's Button invokes onClick only when it is active and interactable.
        target.GetComponentInChildren<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
    }

    /// <summary>What the Android billing side sends to the PaymentController object.</summary>
    private static void StoreAnswers(string method, string arg)
    {
        // Only non-public instance methods are searched, so the name must belong to a non-public
        // method that takes a single string.
        typeof(PaymentController).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(Live<PaymentController>(), new object[] { arg });
    }

    private static ShopDialog OpenShop()
    {
        DialogUtil.ShowDialog("ShopDialog");
        FrameLoop.Run(1f);
        return Live<ShopDialog>();
    }

    private static void Buy(string title)
    {
        // Single requires exactly one cell with this title, so only one shop may be open.
        Click(Object.FindObjectsOfType<ShopCell>().Single(c => c.titleText.text == title));
        FrameLoop.Run(1f);
    }

    private static void HeartsTo(int hearts)
    {
        // Consumes one heart at a time down to the target. When hearts are already at or below it,
        // nothing happens.
        while (Hearts > hearts)
        {
            WalletManager.Instance.ConsumeHeart();
        }
    }

    private static bool MusicPlaying(string clip)
    {
        // FindObjectsOfTypeAll also covers inactive objects. A source counts only while it is
        // playing a clip with this name.
        return Resources.FindObjectsOfTypeAll<AudioSource>().Any(s => s.isPlaying && s.clip != null && s.clip.name == clip);
    }

    /// <summary>Wins the level from the Game scene and returns its win page.</summary>
    private WinDialog WinLevel(int chapter, int level)
    {
        // What the win dialog's prefab holds: a slot per clue of a chapter, places for the float ad.
        WinDialog prefab = Resources.Load<WinDialog>("Dialogs/WinDialog");
        // Fills the loaded prefab's empty arrays with blanks: 8 clue images and 2 float-ad places.
        // The change is made on the loaded asset, so every later instance in the run carries it,
        // and the emptiness check keeps it from being refilled.
        if (prefab.clues.Length == 0)
        {
            prefab.clues = SceneContent.Blanks<Image>(prefab.transform, "clue", 8);
        }
        if (prefab.floatVideoAdPositions.Length == 0)
        {
            prefab.floatVideoAdPositions = SceneContent.Blanks<RectTransform>(prefab.transform, "floatAd", 2).Select(t => t.gameObject).ToArray();
        }
        Load("Home");
        // The level must be set before Game loads. The four seconds after OnWin let the win page
        // appear.
        LevelManager.Instance.SetCurrentLevel(chapter, level);
        Load("Game", 2f);
        Live<GameController>().OnWin();
        FrameLoop.Run(4f);
        return Live<WinDialog>();
    }

    // J04
    [Fact]
    public void DailyVipCoinsAreNotGivenWithoutAnAdFreePurchase()
    {
        Load("Home", 3f);

        Assert.Null(Live<RewardDialog>());
        Assert.Equal(100, Coins);
        // Without an ad-free purchase, the VIP claim time is never stored either.
        Assert.False(PlayerPrefs.HasKey("LAST_GET_VIP_REWARD_COIN_TIME"));
        AssertNoErrors();
    }

    [Fact]
    public void VipRewardDialogPausesAndCreditsItsCoinsOnceWhenClosed()
    {
        Load("Home");
        RewardDialog.ShowReward(300);
        FrameLoop.Run(1f);
        // The open reward dialog stops time.
        Assert.Equal(0f, Time.timeScale);

        Live<RewardDialog>().Close();
        // Closes both directly and through the back path. The expected 400 is 100 plus a single
        // 300, so a second credit would show as 700.
        Dialog.TryCloseDialog();
        FrameLoop.Run(3f);

        Assert.Equal(400, Coins);
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Live<RewardDialog>());
    }

    // J07
    [Fact]
    public void SettingsFromHomeSwitchSoundMusicAndNotifications()
    {
        Load("Home");
        Live<HomeController>().OnSettingsClicked();
        FrameLoop.Run(1f);
        SettingDialog settings = Live<SettingDialog>();

        settings.OnSoundClicked();
        Assert.True(SoundManager.isQuiet);
        Assert.True(CPlayerPrefs.GetBool("is_quiet_sound"));
        // The icon sprite shows the sound as off right after the click, with no frames run.
        Assert.Equal("btnSoundCloseSprite", settings.transform.Find("btnSound").Find("Image").GetComponent<Image>().sprite.name);

        settings.OnMusicClicked();
        Assert.True(CPlayerPrefs.GetBool("is_quiet_music"));
        // Muting stops the home music and unmuting starts it again at once.
        Assert.False(MusicPlaying("music_home"));
        settings.OnMusicClicked();
        Assert.True(MusicPlaying("music_home"));

        settings.OnNotificationClicked();
        Assert.Equal("btnNotificationCloseSprite", settings.transform.Find("btnNotification").Find("Image").GetComponent<Image>().sprite.name);
        settings.OnContactUsClicked();
        settings.OnRateUsClicked();
        settings.OnCloseClicked();
        FrameLoop.Run(1f);

        Assert.Null(Live<SettingDialog>());
        AssertNoErrors();
    }

    [Fact]
    public void SettingsShowTheSavedSoundStateAndTurnSoundBackOn()
    {
        // Saved before Home loads, so the sound state is read from prefs at start.
        CPlayerPrefs.SetBool("is_quiet_sound", true);
        Load("Home");
        DialogUtil.ShowDialog("SettingDialog");
        FrameLoop.Run(1f);
        SettingDialog settings = Live<SettingDialog>();
        Assert.True(SoundManager.isQuiet);

        settings.OnSoundClicked();

        Assert.False(SoundManager.isQuiet);
        Assert.False(CPlayerPrefs.GetBool("is_quiet_sound"));
        Assert.Equal("btnSoundSprite", settings.transform.Find("btnSound").Find("Image").GetComponent<Image>().sprite.name);
    }

    // J11
    [Fact]
    public void CoinCounterOpensTheShopWhereBuyingStaysUnpaidAndAFailedAnswerEndsTheWait()
    {
        // Marks the home animation as already shown before Home loads.
        HomeAnim.isDisplayed = true;
        Load("Home");
        Live<CoinGroup>().OnClick();
        FrameLoop.Run(1f);
        // Four coin packs in this order, with the second priced at $2.99.
        Assert.Equal(new[] { "200", "600", "1500", "4000" }, Object.FindObjectsOfType<ShopCell>().Select(c => c.titleText.text));
        Assert.Equal("$2.99", Object.FindObjectsOfType<ShopCell>()[1].priceText.text);

        Buy("600");
        // Until the store answers, a loading dialog stays up and coins are unchanged.
        FrameLoop.Run(5f);
        Assert.NotNull(Live<LoadingDialog>());
        Assert.Equal(100, Coins);

        // A failure answer must close the loading dialog without paying.
        StoreAnswers("PaymentFailure", "unpaid");
        FrameLoop.Run(2f);
        Assert.Null(Live<LoadingDialog>());
        Assert.Equal(100, Coins);
        AssertNoErrors();
    }

    [Fact]
    public void AStoreThatPaysCreditsTheCoinsOfTheBoughtItem()
    {
        Load("Home");
        OpenShop();
        Buy("600");

        // The product id decides the amount: coins_600 adds 600, giving 700.
        StoreAnswers("PaymentSuccess", "coins_600");
        FrameLoop.Run(3f);

        Assert.Equal(700, Coins);
        Assert.Null(Live<LoadingDialog>());
        AssertNoErrors();
    }

    [Fact]
    public void AShopOpenedAgainCreditsAPaymentOnce()
    {
        Load("Home");
        // Opening, closing and reopening the shop must leave one payment handler. Two would make
        // 300 into 500.
        OpenShop().OnCloseClicked();
        FrameLoop.Run(1f);
        OpenShop();
        Buy("200");

        StoreAnswers("PaymentSuccess", "coins_200");
        FrameLoop.Run(3f);

        Assert.Equal(300, Coins);
    }

    // J13
    [Fact]
    public void DailyBonusChestPaysTwoHundredCoins()
    {
        Load("Home");
        DialogUtil.ShowDialog("DailyBonusDialog");
        FrameLoop.Run(1f);
        DailyBonusDialog chest = Live<DailyBonusDialog>();

        chest.OnOpenClicked();
        FrameLoop.Run(1f);
        // Opening the chest sets isOpen on its animator.
        Assert.True(chest.boxAnimator.GetBool("isOpen"));
        chest.OnClaimClicked();
        FrameLoop.Run(2f);
        // Back is reported as handled, yet the chest stays open until Confirm.
        Assert.True(Dialog.TryCloseDialog());
        FrameLoop.Run(1f);
        Assert.NotNull(Live<DailyBonusDialog>());
        chest.OnConfirmClicked();
        FrameLoop.Run(1f);

        // 300 is 100 plus the chest's 200.
        Assert.Equal(300, Coins);
        Assert.Null(Live<DailyBonusDialog>());
        AssertNoErrors();
    }

    // J14
    [Theory]
    [InlineData(true, true)]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void ChapterRewardGivesTheHeartsAndHintsItShows(bool heart, bool hint)
    {
        Load("Home");
        // With hearts at 0, the 5 counted afterwards come from the reward alone.
        HeartsTo(0);
        bool closed = false;
        DialogUtil.ShowDialogWithContext("ChapterRewardDialog", new ChapterRewardDialogContext
        {
            IsShowHeart = heart,
            IsShowHint = hint,
            OnCloseAction = () => closed = true
        });
        FrameLoop.Run(1f);

        Live<ChapterRewardDialog>().OnRewardBtnClick();
        FrameLoop.Run(1f);

        Assert.Equal(heart ? 5 : 0, Hearts);
        Assert.Equal(hint ? 3 : 1, UserStrategy.GetFreeHint());
        // The context's OnCloseAction must run as the reward dialog closes.
        Assert.True(closed);
        Assert.Null(Live<ChapterRewardDialog>());
    }

    // J15
    [Fact]
    public void WinPageVideoBonusPays240CoinsWhenTheAdSideRewards()
    {
        WinDialog win = WinLevel(1, 2);
        Assert.True(win.rewardGroup.gameObject.activeSelf);
        int coins = Coins;

        win.OnRewardVideoClicked();
        // Reward then close with id 7 pays the bonus: 240 coins, the video button hidden and one
        // reward-video event recorded.
        AndroidAdBridge.Instance.OnAdRewarded("7");
        AndroidAdBridge.Instance.OnAdClosed("7");
        FrameLoop.Run(3f);

        Assert.Equal(coins + 240, Coins);
        Assert.False(win.adButton.gameObject.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("appevent_reward_video"));
        AssertNoErrors();
    }

    [Fact]
    public void WinPageVideoClosedWithoutARewardPaysNothing()
    {
        WinDialog win = WinLevel(1, 2);
        int coins = Coins;

        // A close with no reward first pays nothing and leaves the video button disabled.
        AndroidAdBridge.Instance.OnAdClosed("7");
        FrameLoop.Run(3f);

        Assert.Equal(coins, Coins);
        Assert.False(win.adButton.GetComponent<Button>().interactable);
        Assert.Null(Live<SpinRewardDialog>());
    }

    [Fact]
    public void WinPageVideoBonusOpensTheSpinWhenTheDrawWasASpin()
    {
        WinDialog win = WinLevel(1, 2);
        // The draw gives a spin only from display level 12 on, 30 % of the time.
        typeof(WinDialog).GetField("mGiftType", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(win, GiftType.SpinReward);
        int coins = Coins;

        AndroidAdBridge.Instance.OnAdRewarded("7");
        AndroidAdBridge.Instance.OnAdClosed("7");
        FrameLoop.Run(2f);

        Assert.NotNull(Live<SpinRewardDialog>());
        Assert.Equal(coins, Coins);
        AssertNoErrors();
    }

    [Fact]
    public void SpinPaysAfterTheWheelStopsAndOffersOneFreeSpinAgainEver()
    {
        Load("Home");
        var context = new SpinRewardDialogContext { IsGuideSpin = false, DisableSpinAgain = false };
        DialogUtil.ShowDialogWithContext("SpinRewardDialog", context);
        FrameLoop.Run(1f);
        SpinRewardDialog spin = Live<SpinRewardDialog>();

        spin.OnSpinClicked();
        FrameLoop.Run(1f);
        spin.OnCloseClicked();
        // Neither close path removes the dialog while the wheel turns, and coins stay at 100 until
        // it stops.
        Dialog.TryCloseDialog();
        FrameLoop.Run(1f);
        Assert.NotNull(Live<SpinRewardDialog>());
        Assert.Equal(100, Coins);
        FrameLoop.Run(5f);
        int afterFirst = Coins;
        Assert.True(afterFirst > 100);
        Assert.True(spin.spinAgainButton.gameObject.activeSelf);

        // The free spin again pays once more and then hides its button.
        spin.OnSpinAgainClicked();
        FrameLoop.Run(7f);
        Assert.True(Coins > afterFirst);
        Assert.False(spin.spinAgainButton.gameObject.activeSelf);
        spin.OnCloseClicked();
        FrameLoop.Run(1f);
        Assert.Null(Live<SpinRewardDialog>());

        // The same context on a fresh dialog still hides spin again, so it is offered once for
        // good.
        DialogUtil.ShowDialogWithContext("SpinRewardDialog", context);
        FrameLoop.Run(1f);
        Live<SpinRewardDialog>().OnSpinClicked();
        FrameLoop.Run(7f);
        Assert.False(Live<SpinRewardDialog>().spinAgainButton.gameObject.activeSelf);
        AssertNoErrors();
    }

    // J16
    [Theory]
    [InlineData("Game", typeof(GameController))]
    [InlineData("Challenge", typeof(ChallengeController))]
    public void CoinsForAVideoInALevelFindNoAdLoadedHere(string scene, System.Type controllerType)
    {
        Load("Home");
        LevelManager.Instance.SetCurrentLevel(1, 2);
        Load(scene, 2f);
        Component controller = (Component)Object.FindObjectOfType(controllerType);
        // Reads the controller's private gameState to confirm the level is Ready before the click.
        Assert.Equal(GameState.Ready, controllerType.GetField("gameState", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(controller));
        // Clears the log so only messages after the click remain.
        log.Clear();

        // With no video loaded, the click must open no dialog and pay nothing.
        controllerType.GetMethod("OnGetCoinsClick").Invoke(controller, null);
        FrameLoop.Run(1f);

        Assert.Null(Live<GetCoinsDialog>());
        Assert.Equal(100, Coins);
        AssertNoErrors();
    }

    [Fact]
    public void AVideoWatchedForCoinsCreditsThemOnceWhenClosedAfterItsReward()
    {
        Load("Home");
        Load("Game", 2f);
        DialogUtil.ShowDialog("GetCoinsDialog");
        FrameLoop.Run(1f);
        Live<GetCoinsDialog>().OnWatchClicked();
        AndroidAdBridge.Instance.OnAdRewarded("3");
        AndroidAdBridge.Instance.OnAdClosed("3");
        FrameLoop.Run(2f);
        // The second assert reads 300 with no change between them, so this holds only if
        // CoinsOnShopVideoReward is 200.
        Assert.Equal(100 + ConfigController.CoinsOnShopVideoReward, Coins);

        // the same video after an ad-paid hint pays nothing
        AndroidAdBridge.Instance.OnAdRewarded("3");
        AndroidAdBridge.Instance.OnAdClosed("3");
        FrameLoop.Run(2f);
        Assert.Equal(300, Coins);
        AssertNoErrors();
    }

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, true)]
    public void GetCoinsDialogRemembersDontShowAgainWhenLeftChecked(bool uncheck, bool showsAgain)
    {
        Load("Home");
        DialogUtil.ShowDialog("GetCoinsDialog");
        FrameLoop.Run(1f);
        // The dialog stops time while open.
        Assert.Equal(0f, Time.timeScale);
        GetCoinsDialog dialog = Live<GetCoinsDialog>();
        if (uncheck)
        {
            // The box starts checked. Unchecking it keeps the dialog offered again, so the
            // expected answer equals uncheck.
            dialog.OnCheckClicked();
        }

        dialog.OnWatchClicked();
        FrameLoop.Run(1f);

        Assert.Equal(showsAgain, ConfigController.ShouldShowGetCoinsDialog());
        // Watching closes the dialog and restarts time.
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Live<GetCoinsDialog>());
    }

    // J67
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ReliveVideoGivesAHeartInTheLivesDialogOnlyWhenRewarded(bool rewarded)
    {
        Load("Home");
        HeartsTo(0);
        DialogUtil.ShowDialog("EnergyDialog");
        FrameLoop.Run(1f);

        if (rewarded)
        {
            // Id 9 is the relive video: a reward gives one heart, records the event and moves to
            // Game. A close alone stays on Home with nothing given.
            AndroidAdBridge.Instance.OnAdRewarded("9");
        }
        AndroidAdBridge.Instance.OnAdClosed("9");
        FrameLoop.Run(2f);

        Assert.Equal(rewarded ? 1 : 0, Hearts);
        Assert.Equal(rewarded ? 1 : 0, PlayerPrefs.GetInt("appevent_reward_video"));
        Assert.Equal(rewarded ? "Game" : "Home", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void AVideoPausesTheGameWhileItShows()
    {
        Load("Home");

        AndroidAdBridge.Instance.OnVideoShown();
        // No frames are run, so the pause and resume happen inside the calls themselves.
        Assert.Equal(0f, Time.timeScale);
        AndroidAdBridge.Instance.OnVideoClosed();
        Assert.Equal(1f, Time.timeScale);
    }

    // J72
    [Fact]
    public void CrossPromotionAdsStayHiddenWithoutOffersFromTheDevice()
    {
        WinDialog win = WinLevel(4, 2);
        // Instantiated under the win page and expected to hide itself within a second.
        FloatVideoAd floatAd = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Ads/FloatVideoAd"), win.transform).GetComponent<FloatVideoAd>();
        FrameLoop.Run(1f);
        Assert.False(floatAd.gameObject.activeSelf);
        floatAd.ShowAtRandomPosition(win.floatVideoAdPositions);

        FrameLoop.Run(4f);

        Assert.Null(Live<InHouseAdDialog>());
        // With no offers, the float ad stays at scale zero and no in-house ad dialog opens.
        Assert.Equal(Vector3.zero, floatAd.transform.localScale);
        AssertNoErrors();
    }

    // J73
    [Fact]
    public void AnalyticsTakeTheirOffDeviceBranches()
    {
        Load("Home");

        PlatformUtils.ReportEvent("home", "btn", "play");
        PlatformUtils.ReportRealTimeEvent("winpage_reward", "show", "coin");
        PlatformUtils.ReportEventByFireBase("level_finish", "{}");
        PlatformUtils.LogAggregateEvent(1001, null);
        FirebaseAnalyticsUtil.SendEvent("level_finish", "{}");
        FirebaseAnalyticsUtil.recordUserBehavior("Home_start");

        // Of all these calls, only the first is checked in the log, in the comma-joined form
        // shown.
        Assert.Contains("Log: Analytics.SE: home,btn,play", log);
        AssertNoErrors();
    }
}

/*
 * Checks the wallet of lives and coins and the counters and dialogs around it. It also covers
 * scene navigation, the back key, config defaults, and the UserStrategy rules for free hints,
 * infinite lives and interstitial ads. Tests open Home with HomeAnim.isDisplayed set, spend hearts
 * through WalletManager, and advance time with FrameLoop. They read results from the wallet,
 * PlayerPrefs, CPlayerPrefs and the live components. A test starts at 5 hearts and 100 coins.
 * Stored timestamps are set relative to the current Unix time to put a countdown or a window in
 * the past or the future.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils;
using Xunit;

public class CoreTests : GameTest
{
    // Home as seen after the intro animation: its top bar with the lives and coins counters is up.
    private void LoadHome()
    {
        HomeAnim.isDisplayed = true;
        Load("Home");
    }

    private static void SpendHearts(int count)
    {
        for (int i = 0; i < count; i++)
        {
            WalletManager.Instance.ConsumeHeart();
        }
    }

    private static EnergyDialog OpenLivesDialog()
    {
        Live<EnergyGroup>().OnClick();
        FrameLoop.Run(1f);
        return Live<EnergyDialog>();
    }

    private static void Back()
    {
        // Back is sent as Escape, and a second of frames lets a closing dialog finish before the
        // next check.
        Input.PressKey(KeyCode.Escape);
        FrameLoop.Run(1f);
    }

    // J09: the refill and video buttons show when the lives have run out
    [Fact]
    public void LivesDialogRefillsFreeTheFirstTimeThenForCoins()
    {
        LoadHome();
        SpendHearts(5);

        EnergyDialog dialog = OpenLivesDialog();
        Assert.True(dialog.buttonsGroup.gameObject.activeSelf);
        // The first refill is free: hearts go back to 5, the 100 coins stay, and the first-time
        // flag is cleared.
        dialog.OnRefillClicked();
        Assert.Equal(5, WalletManager.Instance.Hearts);
        Assert.Equal(100, WalletManager.Instance.Coins);
        Assert.False(CPlayerPrefs.GetBool("lives_fill_up_first_time", true));
        dialog.OnCloseClicked();
        FrameLoop.Run(1f);
        Assert.Null(Live<EnergyDialog>());

        SpendHearts(5);
        // 1000 is added to the 100, and the second refill charges the 1000 the dialog shows,
        // leaving 100 again.
        WalletManager.Instance.AddCoins(1000);
        dialog = OpenLivesDialog();
        Assert.Equal("1000", dialog.fillCostText.text);
        dialog.OnRefillClicked();
        Assert.Equal(5, WalletManager.Instance.Hearts);
        Assert.Equal(100, WalletManager.Instance.Coins);
        // The spend is also expected in the log as an analytics event with its reason and amount.
        Assert.Contains("Log: Analytics.SE: spent_coin,refill_lives,1000", log);
        AssertNoErrors();
    }

    [Fact]
    public void LivesDialogOffersTheRefillWhileSomeHeartsAreLeft()
    {
        LoadHome();
        SpendHearts(2);

        EnergyDialog dialog = OpenLivesDialog();
        Assert.True(dialog.buttonsGroup.gameObject.activeSelf);
    }

    [Fact]
    public void LivesDialogOpensTheShopWhenCoinsFallShortOfTheRefill()
    {
        // The free refill is marked as used, so this refill must be paid for.
        CPlayerPrefs.SetBool("lives_fill_up_first_time", false);
        LoadHome();
        SpendHearts(5);
        // 899 plus the 100 gives 999, one short of the 1000 refill, so the shop opens and no coins
        // or hearts change.
        WalletManager.Instance.AddCoins(899);

        OpenLivesDialog().OnRefillClicked();
        FrameLoop.Run(1f);

        Assert.NotNull(Live<ShopDialog>());
        Assert.Equal(0, WalletManager.Instance.Hearts);
        Assert.Equal(999, WalletManager.Instance.Coins);
    }

    [Fact]
    public void ReliveVideoGivesAHeartAndStartsTheLevelOnlyAfterAReward()
    {
        LoadHome();
        SpendHearts(5);
        // With no hearts GotoLevel returns false, and the lives dialog comes up instead.
        Assert.False(SceneNavigator.GotoLevel(1, 1));
        FrameLoop.Run(1f);
        Assert.NotNull(Live<EnergyDialog>());

        // Closing ad "9" without a reward gives no heart and stays on Home.
        AndroidAdBridge.Instance.OnAdClosed("9");
        FrameLoop.Run(1f);
        Assert.Equal(0, WalletManager.Instance.Hearts);
        Assert.Equal("Home", Scene);

        // A reward followed by a close gives one heart, enters the game one frame later and counts
        // one reward-video event.
        AndroidAdBridge.Instance.OnAdRewarded("9");
        AndroidAdBridge.Instance.OnAdClosed("9");
        FrameLoop.Tick();
        Assert.Equal(1, WalletManager.Instance.Hearts);
        Assert.Equal("Game", Scene);
        Assert.Equal(1, CPlayerPrefs.GetInt("appevent_reward_video"));
    }

    // J10
    [Fact]
    public void CountersFollowTheWalletAndASpentHeartComesBackAfterItsCountdown()
    {
        LoadHome();
        EnergyGroup energy = Live<EnergyGroup>();
        CoinGroup coins = Live<CoinGroup>();
        Assert.Equal("5", energy.energyCount.text);
        Assert.Equal("Full", energy.energyTime.text);
        Assert.Equal("100", coins.text.text);
        // The countdown inside the lives dialog is kept so its text can be read after the hearts
        // change.
        Text nextHeart = OpenLivesDialog().GetComponentInChildren<EnergyCountDown>().GetComponent<Text>();

        SpendHearts(1);
        WalletManager.Instance.AddCoins(50);
        FrameLoop.Run(1.1f);
        Assert.Equal("4", energy.energyCount.text);
        // The countdown may read 30:00 or down to 29:50, allowing for time passing during the
        // test.
        Assert.Matches("^(30:00|29:5[0-9])$", energy.energyTime.text);
        Assert.Matches("^NEXT IN (30:00|29:5[0-9])$", nextHeart.text);
        Assert.Equal("150", coins.text.text);

        // Moving the counting start back a full refill period makes the spent heart due. The next
        // update brings hearts to 5 and clears the countdown.
        PlayerPrefs.SetInt("wallet_heart_counting_start", TimeUtil.GetCurrentUnixTimeStamp() - WalletManager.HeartRefillTime);
        FrameLoop.Run(1.1f);
        Assert.Equal(5, WalletManager.Instance.Hearts);
        Assert.Equal("5", energy.energyCount.text);
        Assert.Equal("Full", energy.energyTime.text);
        Assert.Equal("", nextHeart.text);
        AssertNoErrors();
    }

    [Fact]
    public void HeartsMissedWhileAwayComeBackOneCountdownEach()
    {
        PlayerPrefs.SetInt("wallet_hearts", 1);
        // One heart, with counting begun two refill periods and 60 s ago: two hearts are due,
        // giving 3. The 60 s already run count toward the next heart, leaving about
        // HeartRefillTime - 60, plus or minus one second.
        PlayerPrefs.SetInt("wallet_heart_counting_start", TimeUtil.GetCurrentUnixTimeStamp() - 2 * WalletManager.HeartRefillTime - 60);

        LoadHome();


        Assert.Equal(3, WalletManager.Instance.Hearts);
        Assert.InRange(WalletManager.Instance.GetHeartCountingTimeLeft(), WalletManager.HeartRefillTime - 61, WalletManager.HeartRefillTime - 59);
        Assert.Equal("3", Live<EnergyGroup>().energyCount.text);
    }

    [Fact]
    public void LivesCounterShowsTheInfiniteWindowWithItsCountdown()
    {
        UserStrategy.AddInfiniteLifeEndTime();
        LoadHome();

        EnergyGroup energy = Live<EnergyGroup>();
        Assert.Equal("", energy.energyCount.text);
        // The window may read 10:00 or a few seconds less, as time passes before the check.
        Assert.Matches("^(10:00|09:5[0-9])$", energy.energyTime.text);
        Assert.True(energy.infinteLiveImage.gameObject.activeSelf);
        EnergyDialog dialog = OpenLivesDialog();
        Assert.True(dialog.unlimitePanel.gameObject.activeSelf);
        Assert.Equal("You have unlimited lives for", dialog.descText.text);
        Assert.Matches("^(10:00|09:5[0-9])$", dialog.countDownText.text);
    }

    // J12
    [Fact]
    public void FlyInAnimationCreditsCoinsAndHeartsWhenItEnds()
    {
        LoadHome();
        SpendHearts(2);

        // Nothing is credited at once: after one frame coins are still 100 and hearts 3 (5 - 2).
        // After 2 s the 300 coins and one heart have landed.
        AddCoinsAnimation.AddCoins(300, Vector3.zero);
        AddHeartsAnimation.AddHearts(1, Vector3.zero);
        FrameLoop.Tick();
        Assert.Equal(100, WalletManager.Instance.Coins);
        Assert.Equal(3, WalletManager.Instance.Hearts);

        FrameLoop.Run(2f);
        Assert.Equal(400, WalletManager.Instance.Coins);
        Assert.Equal(4, WalletManager.Instance.Hearts);
        Assert.Equal("400", Live<CoinGroup>().text.text);
        AssertNoErrors();
    }

    // J62
    [Fact]
    public void GotoLevelIsRefusedWithoutHeartsAndOtherwiseLoadsTheLevel()
    {
        LoadHome();
        SpendHearts(5);

        // Refused with no hearts: the current level stays 1 and the scene stays Home.
        Assert.False(SceneNavigator.GotoLevel(1, 2));
        FrameLoop.Run(1f);
        Assert.NotNull(Live<EnergyDialog>());
        Assert.Equal(1, LevelManager.Instance.CurrentLevel);
        Assert.Equal("Home", Scene);

        // One heart is enough. A frame later level 2 is stored as current_lvl, Game is shown with
        // a LevelTransition, and the transition is gone after 1.3 s.
        WalletManager.Instance.AddHearts(1);
        Assert.True(SceneNavigator.GotoLevel(1, 2));
        FrameLoop.Tick();
        Assert.Equal(2, PlayerPrefs.GetInt("current_lvl"));
        Assert.Equal("Game", Scene);
        Assert.NotNull(Live<LevelTransition>());
        FrameLoop.Run(1.3f);
        Assert.Null(Live<LevelTransition>());
    }

    [Fact]
    public void GotoLevelGoesAheadWithoutHeartsDuringTheInfiniteLivesWindow()
    {
        LoadHome();
        SpendHearts(5);
        // The window opens after the hearts are spent, and GotoLevel goes ahead without taking
        // any, so hearts stay at 0.
        UserStrategy.AddInfiniteLifeEndTime();

        Assert.True(SceneNavigator.GotoLevel(1, 1));
        FrameLoop.Tick();
        Assert.Equal("Game", Scene);
        Assert.Equal(0, WalletManager.Instance.Hearts);
    }

    [Fact]
    public void OtherGotosSetTheirStateAndLoadTheirScene()
    {
        LoadHome();

        SceneNavigator.GotoLevelList(2);
        FrameLoop.Tick();
        Assert.Equal("Levels", Scene);
        Assert.Equal(2, SceneNavigator.ChapterOrder);

        SceneNavigator.GotoHiddenLevel(3, true);
        FrameLoop.Tick();
        Assert.Equal("NewModeGame", Scene);
        Assert.Equal(3, LevelManager.Instance.CurrentHiddenLevel);

        SceneNavigator.GotoChristmasLevel(1, 4);
        FrameLoop.Tick();
        Assert.Equal("ChristmasGame", Scene);
        Assert.Equal(4, ChristmasLevelManager.Instance.CurrentLevel);

        SceneNavigator.GoHome();
        FrameLoop.Tick();
        Assert.Equal("Home", Scene);
    }

    // J63
    [Fact]
    public void BackClosesTheTopDialogFirstThenTheSceneHandlesIt()
    {
        LoadHome();
        DialogUtil.ShowDialog("EnergyDialog");
        // Opened last, the general dialog is the top one.
        GeneralDialog.ShowDialog("Saved");
        FrameLoop.Run(1f);

        Back();
        Assert.Null(Live<GeneralDialog>());
        Assert.NotNull(Live<EnergyDialog>());

        // Back on the lives dialog closes it and does not yet ask to quit.
        Back();
        Assert.Null(Live<EnergyDialog>());
        Assert.Null(Live<QuitDialog>());

        // With no dialog left, Home answers back with the quit dialog.
        Back();
        Assert.NotNull(Live<QuitDialog>());
        AssertNoErrors();
    }

    [Fact]
    public void BackIsSwallowedByADialogThatHandlesItItself()
    {
        LoadHome();
        // The loading dialog takes the back key itself: it stays open and no quit dialog follows.
        LevelTransitionDialog.StartLoading();
        FrameLoop.Run(1f);

        Back();

        Assert.NotNull(Live<LevelTransitionDialog>());
        Assert.Null(Live<QuitDialog>());
    }

    // J68
    [Fact]
    public void WithoutRemoteConfigTheDefaultsApply()
    {
        Assert.Null(ConfigController.GetTrigger("level_time"));
        Assert.Equal(120, ConfigController.GetLevelTime());
        Assert.Equal(30, ConfigController.GetPunishTime());
        Assert.Equal(0, ConfigController.GetDelayHintAdConfig());
        Assert.Equal(0, ConfigController.GetInterstialTestMode());
        Assert.Equal(60, ConfigController.GetInterstialInterval());
        Assert.Equal(1, ConfigController.GetInterstialLevelTimes());
        Assert.Equal(ChallengeType.Diminishing, (ChallengeType)ConfigController.GetChallengeTypeConfig());
        Assert.True(ConfigController.ShouldShowGetCoinsDialog());
        // Marking "don't show again" turns the get-coins dialog off.
        ConfigController.SetGetCoinsDontShowAgain();
        Assert.False(ConfigController.ShouldShowGetCoinsDialog());
    }

    // J69
    [Fact]
    public void FreeHintsCountDownFromOneAndStopAtZero()
    {
        Assert.Equal(1, UserStrategy.GetFreeHint());
        // From 1, two uses stop at 0 instead of going below, and AddFreeHint(2) then gives 2.
        UserStrategy.CosumeFreeHint();
        UserStrategy.CosumeFreeHint();
        Assert.Equal(0, UserStrategy.GetFreeHint());
        UserStrategy.AddFreeHint(2);
        Assert.Equal(2, UserStrategy.GetFreeHint());
    }

    [Fact]
    public void InfiniteLivesLastTenMinutesAndSpareTheHearts()
    {
        UserStrategy.AddInfiniteLifeEndTime();

        // The end lies 600 s ahead, with 599 allowed in case a second passes between the two time
        // reads. During the window ConsumeHeart returns 5 and takes no heart.
        Assert.InRange(UserStrategy.GetInfiniteLifeEndTime() - TimeUtil.GetCurrentUnixTimeStamp(), 599, 600);
        Assert.True(WalletManager.Instance.IsHeartsInfinite());
        Assert.Equal(5, WalletManager.Instance.ConsumeHeart());
    }

    [Theory]
    [InlineData(-10, false)]
    [InlineData(0, false)]
    [InlineData(300, true)]
    [InlineData(600, true)]
    [InlineData(700, false)]    // an end further ahead than one window means the clock was turned back
    public void InfiniteLivesWindowHoldsOnlyWhileItsEndIsAtMostTenMinutesAhead(int endFromNow, bool infinite)
    {
        // The window holds only for an end after now and at most 600 s ahead: -10 and 0 are over,
        // while 300 and 600 hold.
        PlayerPrefs.SetInt(UserStrategy.PREF_KEY_INFINITE_LIFE_END_TIME, TimeUtil.GetCurrentUnixTimeStamp() + endFromNow);

        Assert.Equal(infinite, UserStrategy.IsInfiniteLifeTime());
        Assert.Equal(infinite, WalletManager.Instance.IsHeartsInfinite());
    }

    [Theory]
    [InlineData(10, 49, false)]
    [InlineData(10, 50, true)]
    [InlineData(11, 2, true)]
    [InlineData(20, 1, false)]
    [InlineData(30, 1, true)]
    [InlineData(1000, 0, false)]
    [InlineData(1001, 99, false)]
    public void InterstitialShowsAfterEnoughRetriesForTheLevel(int level, int retries, bool show)
    {
        // The rows fix the expected answers. Level 10 shows from 50 retries, level 11 with 2, and
        // level 30 with 1, but level 20 not with 1. Level 1000 with 0 and level 1001 with 99 do
        // not show.
        UserStrategy.retryCountForAd = retries;

        Assert.Equal(show, UserStrategy.ShouldShowInterstialAd(level));
    }

    [Fact]
    public void InterstitialWaitsOutTheNoAdsWindowAndAMinuteAfterARewardedVideo()
    {
        // At level 30, 100 retries pass the retry rule, so only the timing rules below decide.
        UserStrategy.retryCountForAd = 100;
        Assert.True(UserStrategy.ShouldShowInterstialAd(30));

        // A rewarded video just recorded blocks the ad. Moving its time 61 s back lets the ad show
        // again.
        UserStrategy.RecordVideoAdLastTime();
        Assert.False(UserStrategy.ShouldShowInterstialAd(30));

        PlayerPrefs.SetInt(UserStrategy.LAST_WATCH_VIDEO_AD_TIME, TimeUtil.GetCurrentUnixTimeStamp() - 61);
        Assert.True(UserStrategy.ShouldShowInterstialAd(30));

        // A no-ads window blocks it once more.
        CPlayerPrefs.AddNoAdsEndTime();
        Assert.False(UserStrategy.ShouldShowInterstialAd(30));
    }
}

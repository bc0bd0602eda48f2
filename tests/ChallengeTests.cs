/*
 * Drives the challenge mode and checks scores, best scores, the clock, heart rewards, revive,
 * extra time, hints and the game-over buttons. Each test begins with StartChallenge, which sets
 * the static challenge type, clicks challenge on Home and runs a second of frames. FindOddItem and
 * TapWrongItem then tap the grid at its answer or 500 units to the right of it. They run 1.5 s or
 * 3.5 s of frames, enough for the next grid or the time-out dialog to come up. Results are read
 * back from PlayerPrefs, CPlayerPrefs, WalletManager and the live components, and most tests end
 * with AssertNoErrors.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

public class ChallengeTests : GameTest
{
    private void StartChallenge(ChallengeType type)
    {
        Load("Home");
        // The type is stored before OnChallengeClick so the challenge that click starts is of this
        // type, which the tests' per-type score keys rely on.
        ChallengeController.challengeType = type;
        Live<HomeController>().OnChallengeClick();
        // One second of frames lets the challenge come up before the tests look for its live
        // components.
        FrameLoop.Run(1f);
    }

    private static void Tap(Vector2 at)
    {
        // The click goes straight to the grid's pointer handler with only a position set, so no
        // raycast or input module takes part.
        Live<ChallengeInitItems>().OnPointerClick(new PointerEventData(EventSystem.current) { position = at });
    }

    private static void FindOddItem()
    {
        Tap(Live<ChallengeInitItems>().answer.position);
        FrameLoop.Run(1.5f);
    }

    private static void TapWrongItem()
    {
        // A point 500 units right of the answer is used as a point off the odd item.
        Tap((Vector2)Live<ChallengeInitItems>().answer.position + new Vector2(500, 0));
        FrameLoop.Run(3.5f);
    }

    [Fact]
    public void ARightTapScoresAndAWrongTapEndsTheChallenge()
    {
        // Read before play, since the wrong tap below is expected to raise it by exactly one.
        int retries = UserStrategy.retryCountForAd;
        int timeOuts = 0;
        // Counts time-out events so the test can check that one wrong tap raises exactly one.
        GameEvents.ChallengeTimeOutEvent.AddListener(() => timeOuts++);
        StartChallenge(ChallengeType.Diminishing);
        ChallengeInitItems firstGrid = Live<ChallengeInitItems>();

        FindOddItem();

        Assert.Equal(1, PlayerPrefs.GetInt("challenge_Diminishin_score"));
        Assert.Equal("SCORE: 1", Live<ChallengeController>().ScoreText.text);
        // A find replaces the grid, so the live ChallengeInitItems afterwards must be another
        // object than the first.
        Assert.NotSame(firstGrid, Live<ChallengeInitItems>());
        Assert.Null(Live<ChallengeTimeOutDialog>());

        TapWrongItem();

        ChallengeTimeOutDialog dialog = Live<ChallengeTimeOutDialog>();
        Assert.NotNull(dialog);
        Assert.Equal("1", dialog.scoreText.text);
        Assert.False(dialog.rewardBtn.gameObject.activeSelf);
        Assert.True(dialog.reviveBtn.gameObject.activeSelf);
        Assert.Equal(retries + 1, UserStrategy.retryCountForAd);
        Assert.Equal(1, timeOuts);
        AssertNoErrors();
    }

    /// <summary>
    /// The Diminishing row starts with a best of 0, which one find raises to 1. The Timing row
    /// starts at 3, which one find does not beat, so 3 is kept and shown as the best.
    /// </summary>
    [Theory]
    [InlineData(ChallengeType.Diminishing, "challenge_Diminishin_score", 0, 1)]
    [InlineData(ChallengeType.Timing, "challenge_timing_score", 3, 3)]
    public void TheBestScoreIsKeptPerChallengeType(ChallengeType type, string key, int best, int expected)
    {
        PlayerPrefs.SetInt(key, best);
        StartChallenge(type);

        FindOddItem();
        TapWrongItem();

        Assert.Equal(expected, PlayerPrefs.GetInt(key));
        Assert.Equal(expected.ToString(), Live<ChallengeTimeOutDialog>().bestScore.text);
    }

    [Theory]
    [InlineData(ChallengeType.Diminishing, 15f, 34f, 37f)] // 20 s a round, a find starts the round afresh
    [InlineData(ChallengeType.Timing, 50f, 61.5f, 63.5f)]  // 60 s in all, a find adds 2 s
    public void TheClockEndsTheChallenge(ChallengeType type, float findAt, float stillOnAt, float overAt)
    {
        StartChallenge(type);
        // StartChallenge already ran 1 s, so this brings the clock to findAt.
        FrameLoop.Run(findAt - 1f);
        FindOddItem();

        // FindOddItem ran 1.5 s, so this reaches stillOnAt. For Diminishing that is 15 + 1.5 +
        // 17.5 = 34 s, 19 s into the fresh round. For Timing it is 50 + 1.5 + 10 = 61.5 s, short
        // of the 62 s that 60 s plus the 2 s from the find allow.
        FrameLoop.Run(stillOnAt - findAt - 1.5f);
        Assert.Null(Live<ChallengeTimeOutDialog>());

        // The clock now reaches 37 s, 22 s into the round, or 63.5 s, past either limit.
        FrameLoop.Run(overAt - stillOnAt);
        Assert.NotNull(Live<ChallengeTimeOutDialog>());
    }

    /// <summary>
    /// Ten finds and a wrong tap end with a score of 10, which the heart-reward tests expect to
    /// count as achieved.
    /// </summary>
    private ChallengeTimeOutDialog EndWithAchievedScore()
    {
        for (int i = 0; i < 10; i++)
        {
            FindOddItem();
        }
        TapWrongItem();
        return Live<ChallengeTimeOutDialog>();
    }

    [Theory]
    [InlineData(0, 0, 1)]  // the first reward
    [InlineData(4, 0, 5)]  // the fifth today
    [InlineData(5, 0, 5)]  // no sixth today
    [InlineData(5, -1, 1)] // a new day starts the count afresh
    public void AnAchievedScoreEarnsAHeartFiveTimesADay(int rewardedBefore, int daysAgo, int rewardedAfter)
    {
        // A stored count needs a stored time with it. With no count, the reward starts from
        // nothing, as in the first row.
        if (rewardedBefore > 0)
        {
            CPlayerPrefs.SetInt("challenge_reward_count", rewardedBefore);
            // An empty format gives DateTime's general form. A daysAgo of -1 dates the last reward
            // to yesterday.
            CPlayerPrefs.SetString("challenge_reward_time", DateTime.Now.AddDays(daysAgo).ToString(string.Empty));
        }
        StartChallenge(ChallengeType.Timing);
        // One heart is spent so hearts are below full, since at full hearts the reward button
        // stays hidden (see NoHeartRewardWithFullHearts).
        WalletManager.Instance.ConsumeHeart();
        int hearts = WalletManager.Instance.Hearts;
        ChallengeTimeOutDialog dialog = EndWithAchievedScore();
        // A heart is paid only when the count moves: rows go 0→1, 4→5 and 5→1, while the third row
        // stays at the daily cap of 5 and pays nothing.
        bool paid = rewardedAfter != rewardedBefore;

        Assert.True(dialog.rewardBtn.gameObject.activeSelf);
        dialog.rewardBtn.onClick.Invoke();
        FrameLoop.Run(3f);

        // The button hides after use whether or not a heart was paid.
        Assert.False(dialog.rewardBtn.gameObject.activeSelf);
        Assert.Equal(hearts + (paid ? 1 : 0), WalletManager.Instance.Hearts);
        Assert.Equal(rewardedAfter, CPlayerPrefs.GetInt("challenge_reward_count"));
        AssertNoErrors();
    }

    [Fact]
    public void NoHeartRewardWithFullHearts()
    {
        StartChallenge(ChallengeType.Timing);
        ChallengeTimeOutDialog dialog = EndWithAchievedScore();

        // No heart was spent, so hearts are still at MaxHearts and the reward button stays hidden
        // despite the achieved score.
        Assert.Equal(WalletManager.MaxHearts, WalletManager.Instance.Hearts);
        Assert.False(dialog.rewardBtn.gameObject.activeSelf);
    }

    [Fact]
    public void SharingRevivesTheChallengeOnce()
    {
        StartChallenge(ChallengeType.Diminishing);
        FindOddItem();
        TapWrongItem();

        Live<ChallengeTimeOutDialog>().OnReviveButtonClick();
        FrameLoop.Run(2f);

        Assert.Null(Live<ChallengeTimeOutDialog>());
        FindOddItem();
        // The score of 1 from before the game over is kept, so one find after the revive makes it
        // 2.
        Assert.Equal("SCORE: 2", Live<ChallengeController>().ScoreText.text);
        TapWrongItem();
        // At the second game over revive is no longer offered, hence "once".
        Assert.False(Live<ChallengeTimeOutDialog>().reviveBtn.gameObject.activeSelf);
        AssertNoErrors();
    }

    [Theory]
    [InlineData(300, 100, false)]
    [InlineData(199, 199, true)]
    public void MoreTimeCostsTwoHundredCoins(int coins, int coinsAfter, bool shop)
    {
        StartChallenge(ChallengeType.Diminishing);
        TapWrongItem();
        // Adding the difference sets the wallet to exactly coins, whatever the balance was.
        WalletManager.Instance.AddCoins(coins - WalletManager.Instance.Coins);

        Live<ChallengeTimeOutDialog>().OnAddTime();
        FrameLoop.Run(1f);

        // 300 coins pay the 200 and leave 100 with no shop. 199 falls short by one, so nothing is
        // taken, the shop opens and the time-out dialog stays.
        Assert.Equal(coinsAfter, WalletManager.Instance.Coins);
        Assert.Equal(shop, Live<ShopDialog>() != null);
        Assert.Equal(shop, Live<ChallengeTimeOutDialog>() != null);
    }

    [Fact]
    public void MoreTimeLetsTheChallengeGoOnUntilItEndsAgain()
    {
        StartChallenge(ChallengeType.Diminishing);
        TapWrongItem();
        // 400 coins, enough for the 200 that more time costs.
        WalletManager.Instance.AddCoins(400 - WalletManager.Instance.Coins);

        Live<ChallengeTimeOutDialog>().OnAddTime();
        FrameLoop.Run(1f);

        Assert.Equal("01:16", Live<ChallengeTimer>().timeText.text);
        FindOddItem();
        Assert.Equal("SCORE: 1", Live<ChallengeController>().ScoreText.text);
        TapWrongItem();
        Assert.NotNull(Live<ChallengeTimeOutDialog>());
        AssertNoErrors();
    }

    [Theory]
    [InlineData("OnRetryClick", "Challenge")]
    [InlineData("OnHomeClick", "Home")]
    public void TheGameOverButtonsLeaveTheChallenge(string button, string scene)
    {
        StartChallenge(ChallengeType.Diminishing);
        TapWrongItem();
        ChallengeController played = Live<ChallengeController>();

        // The handler is looked up by the name in the row and called with no arguments.
        typeof(ChallengeTimeOutDialog).GetMethod(button).Invoke(Live<ChallengeTimeOutDialog>(), null);
        FrameLoop.Run(2f);

        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        // Compared with == so the test passes only if this controller counts as null after
        // leaving, even on a retry that loads Challenge again.
        Assert.True(played == null);
        AssertNoErrors();
    }

    [Fact]
    public void GivingUpShowsTheFailureDialogAndCostsAHeart()
    {
        StartChallenge(ChallengeType.Diminishing);
        TapWrongItem();

        Live<ChallengeTimeOutDialog>().GoToFailDialog();
        FrameLoop.Run(1f);

        Assert.NotNull(Live<FailureDialog>());
        // Hearts start full here, so the one heart lost leaves MaxHearts - 1.
        Assert.Equal(WalletManager.MaxHearts - 1, WalletManager.Instance.Hearts);
        AssertNoErrors();
    }

    [Fact]
    public void AHintIsUnlockedWithCoinsOnce()
    {
        StartChallenge(ChallengeType.Diminishing);
        // 300 added to the 100 held at start, so paying 200 for the hint leaves 100.
        WalletManager.Instance.AddCoins(300);

        Live<ChallengeController>().OnHintClick();
        FrameLoop.Run(0.5f);
        Live<UnlockHintDialog>().OnUnlockClicked();
        FrameLoop.Run(1f);

        Assert.Equal(100, WalletManager.Instance.Coins);
        Assert.Null(Live<UnlockHintDialog>());
        // The tip is parented to the answer item, which is how the test tells that the hint points
        // at the odd item.
        Assert.Same(Live<ChallengeInitItems>().answer, Live<HintTipAnim>().transform.parent);
        FindOddItem();
        // On the next grid the hint is not charged again: no unlock dialog, coins still 100, and
        // the tip moves to the new answer.
        Live<ChallengeController>().OnHintClick();
        FrameLoop.Run(0.5f);
        Assert.Null(Live<UnlockHintDialog>());
        Assert.Equal(100, WalletManager.Instance.Coins);
        Assert.Same(Live<ChallengeInitItems>().answer, Live<HintTipAnim>().transform.parent);
        AssertNoErrors();
    }

    [Fact]
    public void AHintWithoutEnoughCoinsOpensTheShop()
    {
        StartChallenge(ChallengeType.Diminishing);

        Live<ChallengeController>().OnHintClick();
        FrameLoop.Run(0.5f);
        Live<UnlockHintDialog>().OnUnlockClicked();
        FrameLoop.Run(0.5f);

        // The 100 starting coins cannot pay, so nothing is taken, the shop opens and the unlock
        // dialog stays open.
        Assert.Equal(100, WalletManager.Instance.Coins);
        Assert.NotNull(Live<ShopDialog>());
        Assert.NotNull(Live<UnlockHintDialog>());
    }

    [Fact]
    public void GetCoinsWithoutALoadedVideoOpensNoDialog()
    {
        StartChallenge(ChallengeType.Diminishing);

        // No rewarded video has been loaded in this test, so the click is expected to open
        // nothing.
        Live<ChallengeController>().OnGetCoinsClick();
        FrameLoop.Run(0.5f);

        Assert.Null(Live<GetCoinsDialog>());
        AssertNoErrors();
    }
}

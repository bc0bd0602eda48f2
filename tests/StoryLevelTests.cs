/*
 * Drives story levels through the public entry points a player uses, checking each outcome in
 * saved preferences, the wallet and which dialogs are live. Play seeds progress and opens a level
 * from Home. Tap and Click send input straight to handlers instead of simulated pointers.
 * FrameLoop.Run advances game time between steps, so each assertion depends on the seconds elapsed
 * before it. Two tests edit a level or story prefab loaded from Resources before Play, and the
 * level built from it uses that layout.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A story level in the Game scene, from start to win or fail, as a player reaches it from Home.
/// The level prefabs hold the differences the scene table gives them (Scenes.DiffPositions).
/// </summary>
public class StoryLevelTests : GameTest
{
    /// <summary>
    /// A picture point whose tap hits no difference; the first test shows such a tap costs 30
    /// seconds.
    /// </summary>
    private static readonly Vector2 Miss = new Vector2(450f, -20f);

    /// <summary>Puts the player at a level of the story, as far as the story goes, and opens it.</summary>
    private void Play(int chapter, int level, bool replay = false)
    {
        // The passed_* keys decide whether the level is the frontier or a replay. For example,
        // Play(1, 2) stores passed_chapter 0 and passed_lvl 1. A replay stores 4 and 0, which puts
        // progress past any level used here.
        PlayerPrefs.SetInt("current_chapter", chapter);
        PlayerPrefs.SetInt("current_lvl", level);
        PlayerPrefs.SetInt("passed_chapter", replay ? 4 : chapter - 1);
        PlayerPrefs.SetInt("passed_lvl", replay ? 0 : level - 1);
        Load("Home");
        // GotoLevel must accept the level, and the two seconds let the Game scene load and start
        // its clock before any step.
        Assert.True(SceneNavigator.GotoLevel(chapter, level));
        FrameLoop.Run(2f);
    }

    private static GameController Game
    {
        // Looked up again on each read, so after a reload it gives the new controller and not a
        // destroyed one.
        get { return Live<GameController>(); }
    }

    /// <summary>A tap on the upper picture at a point of the picture, wherever it is zoomed.</summary>
    private static void Tap(Vector2 local)
    {
        // TransformPoint maps the picture-local point through the raw image's current scale and
        // position, so a DiffPositions entry lands on its difference at any zoom. The click goes
        // to the handler directly with no raycast, and only the first PictureArea found gets it.
        PictureArea area = UnityEngine.Object.FindObjectsOfType<PictureArea>()[0];
        Vector2 at = area.rawImage.rectTransform.TransformPoint(local);
        area.OnPointerClick(new PointerEventData(EventSystem.current) { position = at, pressPosition = at });
    }

    private static void FindAll()
    {
        foreach (Vector2 position in Scenes.DiffPositions)
        {
            Tap(position);
            // The short wait after each tap lets each find's feedback play out before the next
            // tap.
            FrameLoop.Run(0.2f);
        }
    }

    private static void Win()
    {
        FindAll();
        // Six seconds covers the win sequence, after which the win, suspect or rating dialogs are
        // live.
        FrameLoop.Run(6f);
    }

    private static float TimeLeft
    {
        get { return Game.bottomBar.GetTimeLeft(); }
    }

    private bool Logged(string line)
    {
        // Analytics events reach the captured log as "Log: " lines, so the tests match the whole
        // event text.
        return log.Contains("Log: " + line);
    }

    private static void Click(Component owner, string button)
    {
        // Invokes the listeners of the named Button field directly, which fires even if the button
        // would not take a pointer click.
        Field<Button>(owner, button).onClick.Invoke();
    }

    // J20
    [Fact]
    public void PlayingALevelFindsEveryDifferenceWinsAndMovesToTheNextLevel()
    {
        Play(1, 1);
        PictureAnswer[] answers = Field<GameSession>(Game, "gameSession").Answers;
        Assert.Equal(Scenes.DiffPositions, answers.Select(a => a.Position));
        Assert.NotNull(UnityEngine.Object.FindObjectsOfType<PictureArea>()[0].GetComponentInChildren<HandGuide>());

        float before = TimeLeft;
        Tap(Miss);
        // A miss takes exactly 30 seconds off the clock, checked to one decimal place.
        Assert.Equal(before - 30f, TimeLeft, 1);

        Tap(Scenes.DiffPositions[0]);
        Assert.True(answers[0].Matched);
        // A correct find leaves the clock where the miss put it, with no penalty and no bonus.
        Assert.Equal(before - 30f, TimeLeft, 1);

        Win();

        Assert.True(answers.All(a => a.Matched));
        // The win moves current_lvl from 1 to 2 and records level 1 as passed, with the chapter
        // unchanged.
        Assert.Equal(2, PlayerPrefs.GetInt("current_lvl"));
        Assert.Equal(1, PlayerPrefs.GetInt("passed_lvl"));
        Assert.Equal(1, PlayerPrefs.GetInt("current_chapter"));
        Assert.Equal(2, LevelManager.Instance.CurrentLevel);
        Assert.NotNull(Live<WinDialog>());
        AssertNoErrors();
    }

    [Fact]
    public void TapsOnAFoundDifferenceOrOnAPausedPictureAreNeitherPunishedNorCounted()
    {
        Play(1, 2);
        PictureAnswer[] answers = Field<GameSession>(Game, "gameSession").Answers;
        Tap(Scenes.DiffPositions[1]);
        float before = TimeLeft;

        // Thirty units beside a difference that is already found is still taken as that
        // difference, so the tap costs no time.
        Tap(Scenes.DiffPositions[1] + new Vector2(30f, 0f));
        Assert.Equal(before, TimeLeft);

        // While paused, both a miss and a real difference are ignored, leaving the clock and the
        // count of found differences unchanged.
        Game.OnPauseClick();
        Tap(Miss);
        Tap(Scenes.DiffPositions[2]);
        Assert.Equal(before, TimeLeft);
        Assert.False(answers[2].Matched);
        Assert.Equal(1, answers.Count(a => a.Matched));
    }

    [Fact]
    public void ATapNearAFoundAndAnUnfoundDifferenceFindsTheUnfoundOne()
    {
        PictureArea prefab = Resources.Load<PictureArea>("Levels/Level_002");
        foreach (DiffItem item in prefab.diffItems)
        {
            UnityEngine.Object.DestroyImmediate(item.gameObject);
        }
        // Replaces the prefab's differences with three blank items laid out so that (50, 0) is 50
        // units from the first and the second, and far from the third.
        prefab.diffItems = SceneContent.Blanks<DiffItem>(prefab.rawImage.transform, "diff", 3);
        Vector2[] layout = { new Vector2(0f, 0f), new Vector2(100f, 0f), new Vector2(-300f, 200f) };
        for (int i = 0; i < layout.Length; i++)
        {
            prefab.diffItems[i].GetComponent<RectTransform>().anchoredPosition = layout[i];
        }
        Play(1, 2);
        PictureAnswer[] answers = Field<GameSession>(Game, "gameSession").Answers;

        Tap(new Vector2(0f, 0f));
        // This tap is as close to the found difference at (0, 0) as to the unfound one at (100,
        // 0). It must go to the unfound one, so the second answer becomes matched.
        Tap(new Vector2(50f, 0f));

        Assert.True(answers[0].Matched);
        Assert.True(answers[1].Matched);
        Assert.False(answers[2].Matched);
    }

    // J21
    [Fact]
    public void HintsAreFreeFirstThenNeedAnAdWhichDoesNotLoadHere()
    {
        Play(1, 2);
        Game.OnHintClick();
        FrameLoop.Run(1f);

        // The first hint uses up the free hint count, leaving it at zero, and shows the magnifier.
        Assert.Equal(0, UserStrategy.GetFreeHint());
        Assert.NotNull(Live<HintMagnifier>());
        Assert.True(Logged("Analytics.SE: hint_click,L001_002,1_1"));

        Tap(Scenes.DiffPositions[0]);
        // Finding a difference closes the magnifier within three seconds. Another click in the
        // same session still opens one.
        FrameLoop.Run(3f);
        Assert.Null(Live<HintMagnifier>());
        Game.OnHintClick();
        FrameLoop.Run(1f);
        Assert.NotNull(Live<HintMagnifier>());

        // Reloading the level starts a new session. With no free hints and no rewarded ad loaded,
        // the click shows nothing and the free count stays at zero.
        SceneNavigator.GotoLevel(1, 2);
        FrameLoop.Run(2f);
        Game.OnHintClick();
        FrameLoop.Run(1f);

        Assert.Null(Live<HintMagnifier>());
        Assert.False(AppRewardAd.Hint.IsLoadedWhenShow());
        Assert.Equal(0, UserStrategy.GetFreeHint());
        AssertNoErrors();
    }

    // J22
    [Fact]
    public void HintButtonNudgesAfterTenIdleSecondsAndAnAutoHintPulsesAtTheNextDifference()
    {
        Play(1, 2);
        GameObject light = Field<Image>(Game.hintButton, "light").gameObject;
        // The nudge light is still off at five idle seconds and on by eleven, so it turns on after
        // ten seconds without a find.
        FrameLoop.Run(5f);
        Assert.False(light.activeSelf);
        FrameLoop.Run(6f);
        Assert.True(light.activeSelf);

        Tap(Scenes.DiffPositions[0]);
        // A find turns the light off at once.
        Assert.False(light.activeSelf);

        Game.gameArea.ShowAutoHint();
        AutoHintAnim[] pulses = UnityEngine.Object.FindObjectsOfType<AutoHintAnim>();
        // Both pulses sit on the second difference, the next one not yet found, and are gone seven
        // seconds later.
        Assert.Equal(2, pulses.Length);
        Assert.All(pulses, p => Assert.Equal(Scenes.DiffPositions[1], p.GetComponent<RectTransform>().anchoredPosition));
        FrameLoop.Run(7f);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<AutoHintAnim>());
        AssertNoErrors();
    }

    // J23
    [Fact]
    public void ATimeoutWithEnoughCoinsOffersMoreTimeOnceAnd200CoinsBuy60Seconds()
    {
        // The extra coins are what allow a time-out dialog instead of going straight to failure.
        WalletManager.Instance.AddCoins(300);
        Play(1, 2);
        // 121 seconds is enough to run a fresh level's clock out.
        FrameLoop.Run(121f);

        TimeOutDialog timeOut = Live<TimeOutDialog>();
        Assert.NotNull(timeOut);
        Assert.Null(Live<FailureDialog>());
        int hearts = WalletManager.Instance.Hearts;

        timeOut.OnAddTime();
        FrameLoop.Run(1f);

        Assert.Equal(200, WalletManager.Instance.Coins);
        Assert.Null(Live<TimeOutDialog>());
        // Buying time gives about 60 seconds, with up to two seconds allowed for the frame that
        // follows.
        Assert.InRange(TimeLeft, 58f, 60f);
        Tap(Scenes.DiffPositions[0]);
        Assert.True(Field<GameSession>(Game, "gameSession").Answers[0].Matched);

        // When the bought time also runs out, more time is not offered again: the failure dialog
        // opens and a heart is spent.
        FrameLoop.Run(61f);
        Assert.Null(Live<TimeOutDialog>());
        Assert.NotNull(Live<FailureDialog>());
        Assert.Equal(hearts - 1, WalletManager.Instance.Hearts);
        AssertNoErrors();
    }

    [Fact]
    public void AMoreTimeVideoFromTheFailureDialogGivesTheHeartBackAnd60Seconds()
    {
        Play(1, 2);
        int hearts = WalletManager.Instance.Hearts;
        FrameLoop.Run(121f);

        Live<FailureDialog>().OnExtraTimeBtnClick();
        // These bridge callbacks stand for the rewarded video finishing and closing, and the "10"
        // they carry goes to both. The reward returns the heart the failure took and adds about 60
        // seconds.
        AndroidAdBridge.Instance.OnAdRewarded("10");
        AndroidAdBridge.Instance.OnAdClosed("10");
        FrameLoop.Run(1f);

        Assert.Null(Live<FailureDialog>());
        Assert.Equal(hearts, WalletManager.Instance.Hearts);
        Assert.InRange(TimeLeft, 58f, 60f);
        Win();
        Assert.NotNull(Live<WinDialog>());
    }

    // J24
    [Fact]
    public void FailingLosesAHeartAndTryAgainReplaysTheLevel()
    {
        Play(1, 2);
        int hearts = WalletManager.Instance.Hearts;
        // With default coins, running out of time goes straight to failure and no time-out offer
        // appears.
        FrameLoop.Run(121f);

        FailureDialog failure = Live<FailureDialog>();
        Assert.NotNull(failure);
        Assert.Null(Live<TimeOutDialog>());
        Assert.Equal(hearts - 1, WalletManager.Instance.Hearts);
        Assert.Equal(2, LevelManager.Instance.CurrentLevel);

        GameController failed = Game;
        failure.OnTryAgain();
        FrameLoop.Run(2f);

        Assert.NotSame(failed, Game);
        // Unity's overloaded == reports a destroyed object as null, which shows the old controller
        // was torn down by the reload.
        Assert.True(failed == null);
        Assert.Equal(2, LevelManager.Instance.CurrentLevel);
        // The replayed level starts with a fresh clock of more than 100 seconds.
        Assert.True(TimeLeft > 100f);
        AssertNoErrors();
    }

    [Fact]
    public void FailingOnTheLastHeartOpensTheLivesDialogInsteadOfARetry()
    {
        Play(1, 2);
        // Leaves exactly one heart, so the failure spends the last one.
        while (WalletManager.Instance.Hearts > 1)
        {
            WalletManager.Instance.ConsumeHeart();
        }
        FrameLoop.Run(121f);

        Assert.Equal(0, WalletManager.Instance.Hearts);
        Assert.NotNull(Live<EnergyDialog>());

        GameController failed = Game;
        Live<FailureDialog>().OnTryAgain();
        FrameLoop.Run(2f);
        // With no hearts, Try Again does not reload. The same controller stays, and a second lives
        // dialog opens next to the first.
        Assert.Same(failed, Game);
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<EnergyDialog>().Length);
    }

    // J25
    [Fact]
    public void PauseSwitchesSoundAndMusicAndQuittingAfter30SecondsCostsAHeart()
    {
        Play(1, 2);
        // Pausing after 30 seconds of play is what makes quitting cost a heart, unlike the early
        // pause test.
        FrameLoop.Run(31f);
        Game.OnPauseClick();
        FrameLoop.Run(1f);
        PauseDialog pause = Live<PauseDialog>();
        float paused = TimeLeft;

        Click(pause, "btnSound");
        // Each GetBool default is the opposite of the expected value, so a missing key fails the
        // check. One button switches sound and music together.
        Assert.True(CPlayerPrefs.GetBool("is_quiet_sound", false));
        Assert.True(CPlayerPrefs.GetBool("is_quiet_music", false));
        Click(pause, "btnSound");
        Assert.False(CPlayerPrefs.GetBool("is_quiet_sound", true));
        Assert.False(CPlayerPrefs.GetBool("is_quiet_music", true));
        FrameLoop.Run(5f);
        // Five seconds in the pause dialog leave the clock exactly where it stopped.
        Assert.Equal(paused, TimeLeft);

        int hearts = WalletManager.Instance.Hearts;
        Click(pause, "btnLevelList");
        FrameLoop.Run(1f);
        // Leaving for the level list only asks the quit question. The heart is spent when the quit
        // is confirmed, after which the chapters screen opens.
        Assert.Equal(hearts, WalletManager.Instance.Hearts);
        AssertNoErrors();

        Live<QuitGameDialog>().OnQuitGameClick();
        FrameLoop.Run(1f);
        Assert.Equal(hearts - 1, WalletManager.Instance.Hearts);
        Assert.NotNull(Live<ChaptersController>());
    }

    [Fact]
    public void TheQuitQuestionTakesThePauseDialogsPlaceAndCancelResumesTheLevel()
    {
        Play(1, 2);
        FrameLoop.Run(31f);
        Game.OnPauseClick();
        FrameLoop.Run(1f);
        Click(Live<PauseDialog>(), "btnHome");
        FrameLoop.Run(1f);
        // The quit question replaces the pause dialog rather than stacking on it.
        Assert.Null(Live<PauseDialog>());
        float paused = TimeLeft;

        Live<QuitGameDialog>().OnCancleClicked();
        FrameLoop.Run(2f);
        Assert.Null(Live<QuitGameDialog>());
        // Cancel closes the question and the clock runs again, losing more than half a second in
        // two seconds.
        Assert.True(TimeLeft < paused - 0.5f);
    }

    [Fact]
    public void PauseEarlyCostsNothingToQuitAndContinueRestartsTheClock()
    {
        Play(1, 2);
        Game.OnPauseClick();
        FrameLoop.Run(1f);
        float paused = TimeLeft;
        Click(Live<PauseDialog>(), "btnContinue");
        FrameLoop.Run(2f);
        // Continue restarts the clock.
        Assert.True(TimeLeft < paused - 0.5f);

        int hearts = WalletManager.Instance.Hearts;
        Game.OnPauseClick();
        FrameLoop.Run(1f);
        Click(Live<PauseDialog>(), "btnHome");
        FrameLoop.Run(1f);

        // Before 30 seconds of play, Home leaves at once, with no quit question and no heart
        // spent.
        Assert.Equal(hearts, WalletManager.Instance.Hearts);
        Assert.Null(Live<QuitGameDialog>());
        Assert.NotNull(Live<HomeController>());
    }

    // J26
    [Fact]
    public void LikeDislikeAndFeedbackAreReportedAndTheLevelGoesOn()
    {
        Play(1, 2);
        Game.OnFeedbackClicked();
        FrameLoop.Run(1f);
        Live<PreferDialog>().OnLikeClick();
        FrameLoop.Run(1f);
        // Like is reported with the level id and closes the dialog. Dislike opens the feedback
        // form instead.
        Assert.True(Logged("Analytics.SE: feedback,2,like"));
        Assert.Null(Live<PreferDialog>());

        Game.OnFeedbackClicked();
        FrameLoop.Run(1f);
        Live<PreferDialog>().OnDislikeClick();
        FrameLoop.Run(1f);
        Assert.True(Logged("Analytics.SE: feedback,2,dislike"));
        FeedbackDialog feedback = Live<FeedbackDialog>();
        feedback.nameInputField.text = "Ann";
        feedback.wordInputField.text = "Two lamps look the same";
        feedback.OnSubmitClicked();
        FrameLoop.Run(1f);

        // The name and the words are joined by a double underscore in the event, and the name is
        // saved for the next form.
        Assert.True(Logged("Analytics.SE: edit,2,Ann__Two lamps look the same"));
        Assert.Equal("Ann", CPlayerPrefs.GetString("feedback_input_name"));
        Assert.Null(Live<FeedbackDialog>());
        float resumed = TimeLeft;
        FrameLoop.Run(1f);
        // After the form closes the clock runs again.
        Assert.True(TimeLeft < resumed);
        AssertNoErrors();
    }

    // J27
    [Fact]
    public void TheWinDialogPaysTheFirstPassAndNextOpensTheNextLevel()
    {
        Play(1, 2);
        int coins = WalletManager.Instance.Coins;
        Win();
        FrameLoop.Run(3f);

        // A first pass of this level pays 24 coins. The extra three seconds let the win dialog
        // credit them.
        Assert.Equal(coins + 24, WalletManager.Instance.Coins);
        Live<WinDialog>().OnNextClick();
        FrameLoop.Run(2f);

        Assert.Null(Live<WinDialog>());
        Assert.Equal(3, LevelManager.Instance.CurrentLevel);
        // Next opens level 3 in both the level manager and the new controller's level info.
        Assert.Equal(3, Field<LevelInfo>(Game, "levelInfo").Id);
        AssertNoErrors();
    }

    [Fact]
    public void AReplayedLevelPaysNothingKeepsProgressAndTheLevelListLeadsToTheChapters()
    {
        Play(1, 2, replay: true);
        int coins = WalletManager.Instance.Coins;
        Win();
        FrameLoop.Run(3f);

        Assert.Equal(coins, WalletManager.Instance.Coins);
        // A replayed level pays nothing and leaves the passed keys as Play set them. current_lvl
        // still moves to the next level.
        Assert.Equal(4, PlayerPrefs.GetInt("passed_chapter"));
        Assert.Equal(0, PlayerPrefs.GetInt("passed_lvl"));
        Assert.Equal(3, PlayerPrefs.GetInt("current_lvl"));

        AssertNoErrors();
        Live<WinDialog>().OnLevelListBtnClicked();
        FrameLoop.Run(1f);
        Assert.NotNull(Live<ChaptersController>());
    }

    // J28
    [Fact]
    public void AClueFoundOnTheFrontierLevelIsCollectedAndCounted()
    {
        Play(1, 1);
        // Four clues are left before this level.
        Assert.Equal(4, UserStrategy.GetLeftClueCount());

        Tap(Scenes.DiffPositions[1]);
        FrameLoop.Run(1f);
        // The second difference holds no clue, so finding it leaves the count alone and shows no
        // collection.
        Assert.Equal(4, UserStrategy.GetLeftClueCount());
        Assert.Null(Live<ClueCollection>());

        Tap(Scenes.DiffPositions[0]);
        FrameLoop.Run(1f);
        // The first difference holds a clue. Finding it drops the count to three and shows the
        // collection for under six seconds.
        Assert.Equal(3, UserStrategy.GetLeftClueCount());
        Assert.NotNull(Live<ClueCollection>());
        FrameLoop.Run(6f);
        Assert.Null(Live<ClueCollection>());
        // Two finds are counted out of five in the bottom bar.
        Assert.Equal("(2/5)", Field<Text>(Game.bottomBar, "foundCount").text);
        AssertNoErrors();
    }

    // J29
    [Fact]
    public void AfterAWinNoInterstitialRunsWithoutALoadedAdAndEveryTenthLevelResetsTheCount()
    {
        Play(4, 2);
        // A high retry count makes the pacing rule ask for an interstitial at level 10.
        UserStrategy.retryCountForAd = 60;
        Assert.True(UserStrategy.ShouldShowInterstialAd(10));
        Win();

        // With no ad loaded, no show time is stored. The win still clears the retry count.
        Assert.Equal(0, CPlayerPrefs.GetInt("last_show_interstial_ad_time", 0));
        Assert.Equal(0, UserStrategy.retryCountForAd);
        AssertNoErrors();
    }

    [Theory]
    [InlineData(5, 49, false, false, false)]
    [InlineData(5, 50, false, false, true)]
    [InlineData(15, 1, false, false, false)]
    [InlineData(15, 2, false, false, true)]
    [InlineData(100, 1, false, false, true)]
    [InlineData(100, 1000, true, false, false)]
    [InlineData(100, 1000, false, true, false)]
    public void InterstitialPacing(int level, int retries, bool noAdsWindow, bool videoJustWatched, bool expected)
    {
        // Each row sets the retry count and at most one blocker. Level 5 needs 50 retries, level
        // 15 needs 2, and level 100 needs 1. A no-ads window ending 600 seconds ahead, or a
        // rewarded video ten seconds ago, blocks even 1000 retries.
        int now = Utils.TimeUtil.GetCurrentUnixTimeStamp();
        if (noAdsWindow)
        {
            PlayerPrefs.SetInt("no_ads_end_time", now + 600);
        }
        if (videoJustWatched)
        {
            CPlayerPrefs.SetInt(UserStrategy.LAST_WATCH_VIDEO_AD_TIME, now - 10);
        }
        UserStrategy.retryCountForAd = retries;

        Assert.Equal(expected, UserStrategy.ShouldShowInterstialAd(level));
    }

    // J30
    [Fact]
    public void AChapterOpeningHoldsTheClockUntilThePlayerSkipsIt()
    {
        Play(2, 1);
        Opening opening = Live<Opening>();
        Assert.NotNull(opening);
        float before = TimeLeft;
        // The chapter opening holds the clock still.
        FrameLoop.Run(3f);
        Assert.Equal(before, TimeLeft);

        // Two skips half a second apart, then four seconds, close the opening and start the clock.
        opening.OnSkip();
        FrameLoop.Run(0.5f);
        opening.OnSkip();
        FrameLoop.Run(4f);

        Assert.True(opening == null);
        Assert.True(TimeLeft < before - 1f);
        AssertNoErrors();
    }

    [Fact]
    public void ChapterThreeOpensWithAStoryThatEndsOnAChoice()
    {
        Play(3, 1);
        StorySnippets story = Live<StorySnippets>();
        Assert.NotNull(story);
        FrameLoop.Run(1f);
        // The story reaches its choices within a second.
        Assert.True(story.choices.activeSelf);
        float before = TimeLeft;

        ChooseOption option = UnityEngine.Object.FindObjectsOfType<ChooseOption>()[0];
        Click(option, "optionBtn");
        FrameLoop.Run(1f);
        // Choosing an option does not start the clock. The continue button on the choice feedback
        // ends the story, and the clock then runs.
        Assert.Equal(before, TimeLeft);
        Click(story.chooseFeedBack, "continueBtn");
        FrameLoop.Run(2f);

        Assert.True(story == null);
        Assert.True(TimeLeft < before - 1f);
        AssertNoErrors();
    }

    [Fact]
    public void AContinueTapWhileALineIsTypedShowsTheNextLineAlone()
    {
        StorySnippets prefab = Resources.Load<StorySnippets>("Prefabs/Story2/Story2_C003");
        StoryCharacter speaker = SceneContent.Blank<StoryCharacter>(prefab.transform, "speaker");
        // A 90-character line is long enough to still be typing when the continue tap comes.
        speaker.storyDialog.lines = new[] { new string('a', 90), "Yes." };
        prefab.storyboards = new Storyboard[] { speaker };
        Play(3, 1);
        StorySnippets story = Live<StorySnippets>();
        Assert.StartsWith("a", Live<StoryDialog>().dialogTxt.text);

        story.OnContinueClick();
        FrameLoop.Run(4f);
        // The tap replaces the half-typed line with the next line, and the text holds that line
        // alone.
        Assert.Equal("Yes.", Live<StoryDialog>().dialogTxt.text);
    }

    [Fact]
    public void ChapterThreeEndsWithTheSuspectChoiceAndThenTheWinDialog()
    {
        Play(3, 2);
        Win();
        // Winning the last level of chapter 3 moves to chapter 4 and records chapter 3 as passed.
        Assert.Equal(4, PlayerPrefs.GetInt("current_chapter"));
        Assert.Equal(3, PlayerPrefs.GetInt("passed_chapter"));
        // left_clue_count is six after this win.
        Assert.Equal(6, PlayerPrefs.GetInt("left_clue_count"));

        SuspectSelectionDialog dialog = Live<SuspectSelectionDialog>();
        Assert.NotNull(dialog);
        Assert.Null(Live<WinDialog>());
        // The suspect dialog comes before the win dialog and lists three clues.
        Assert.Equal(3, dialog.clueContainer.childCount);

        // This needs a suspect after the criminal in the array. A wrong pick keeps the dialog open
        // and shows no win.
        dialog.suspects[dialog.criminalIndex + 1].OnSuspectSelectionClicked();
        FrameLoop.Run(2f);
        Assert.Null(Live<WinDialog>());

        // The right pick closes the dialog and then opens the win dialog.
        dialog.suspects[dialog.criminalIndex].OnSuspectSelectionClicked();
        FrameLoop.Run(3f);
        Assert.True(dialog == null);
        Assert.NotNull(Live<WinDialog>());
        AssertNoErrors();
    }

    // J31
    [Fact]
    public void WinningTheSixthLevelAsksForARatingOnce()
    {
        Play(2, 3);
        Win();

        RateUsDialog rateUs = Live<RateUsDialog>();
        Assert.NotNull(rateUs);
        // Showing the dialog marks it as shown, so the rule will not ask again.
        Assert.True(CPlayerPrefs.GetBool("is_rate_us", false));
        Assert.False(UserStrategy.ShouldShowRateusDialog());

        // Star index 4 shows the five-star panel and index 3 the four-star panel, and each hides
        // the other.
        rateUs.stars[4].onClick.Invoke();
        Assert.True(rateUs.fivePanel.activeSelf);
        rateUs.stars[3].onClick.Invoke();
        Assert.True(rateUs.fourPanel.activeSelf);
        Assert.False(rateUs.fivePanel.activeSelf);
        rateUs.stars[4].onClick.Invoke();
        rateUs.RateUsFiveStar();
        FrameLoop.Run(1f);
        Assert.Null(Live<RateUsDialog>());
        AssertNoErrors();
    }

    // J32
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheCaseFileLeadsToTheWinDialogOnceClosedAndBackToPlayWhileOpen(bool isStart)
    {
        Play(1, 2);
        // The bottom bar is paused first, so the clock is held while the case file is open.
        Game.bottomBar.Pause();
        CaseInfoDialog.Show(1, isStart, 0f, null);
        FrameLoop.Run(2f);
        float before = TimeLeft;

        Live<CaseInfoDialog>().OnContinueClick();
        FrameLoop.Run(2f);

        Assert.Null(Live<CaseInfoDialog>());
        // A case file shown at the end leads to the win dialog. One shown at the start returns to
        // play, and the clock runs again.
        Assert.Equal(!isStart, Live<WinDialog>() != null);
        Assert.Equal(isStart, TimeLeft < before);
        AssertNoErrors();
    }
}

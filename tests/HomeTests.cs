/*
 * Drives the Home, Chapters and Levels scenes and LevelManager through saved progress, then checks
 * which scene is active and what the screens show. Most tests write the four progress keys with
 * SetProgress before loading a scene or reading LevelManager.Instance, because what the lists lock
 * and where Play leads follow from those keys. Scene changes are read by name through ActiveScene
 * after FrameLoop.Run has let frames pass. Lock patterns are compared as strings built by Locks,
 * one letter per cell. One test runs the whole program on a worker task with standard input
 * replaced by HeldInput, which feeds scripted commands and then blocks until released.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class HomeTests : GameTest
{
    private static string ActiveScene
    {
        get { return SceneManager.GetActiveScene().name; }
    }

    /// <summary>
    /// Writes the four progress keys that the chapter and level screens and LevelManager are
    /// checked against; tests call it before their first Load or LevelManager.Instance read.
    /// </summary>
    private static void SetProgress(int currentChapter, int currentLevel, int passedChapter, int passedLevel)
    {
        PlayerPrefs.SetInt("current_chapter", currentChapter);
        PlayerPrefs.SetInt("current_lvl", currentLevel);
        PlayerPrefs.SetInt("passed_chapter", passedChapter);
        PlayerPrefs.SetInt("passed_lvl", passedLevel);
    }

    /// <summary>
    /// FindObjectsOfType returns only active loaded objects, in Unity's own order; tests that index
    /// cells rely on that order matching the display order, which the chapter list test checks
    /// through the cover names.
    /// </summary>
    private static T[] LiveAll<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectsOfType<T>();
    }

    /// <summary>
    /// Gives one letter per button, o when interactable and x when locked, so four chapters with
    /// the first two open read "ooxx".
    /// </summary>
    private static string Locks(Button[] buttons)
    {
        return string.Concat(buttons.Select(b => b.interactable ? "o" : "x"));
    }

    // J01: the intro plays on the first visit only; Home's buttons show when it ends
    [Fact]
    public void IntroPlaysOncePerProcessThenHomeShowsItsButtons()
    {
        // Half a second after loading, the intro is still running and Play is not shown yet.
        Load("Home", 0.5f);
        Assert.False(Shown(Live<HomeController>().playButton));

        // By 2.5 s later the intro has ended, and HomeAnim.isDisplayed records that it has played.
        FrameLoop.Run(2.5f);
        Assert.True(Shown(Live<HomeController>().playButton));
        Assert.True(HomeAnim.isDisplayed);

        // On the way back from Chapters, Play is shown within 0.1 s because the flag keeps the
        // intro from playing again in this process.
        Load("Chapters");
        Load("Home", 0.1f);
        Assert.True(Shown(Live<HomeController>().playButton));
    }

    // J02, J03: off the device no notification is pending, so Home neither enters a level nor gives a gift
    [Fact]
    public void HomeGoesOnWhenNoNotificationIsPending()
    {
        // Two seconds give any notification handling time to run; the asserts check that no hint,
        // infinite-life or gift path ran and that no Reg handled flag was set.
        Load("Home", 2f);

        Assert.Equal("Home", ActiveScene);
        Assert.False(PlayerPrefs.HasKey(UserStrategy.PREF_KEY_FREE_HINT_COUNT));
        Assert.False(PlayerPrefs.HasKey(UserStrategy.PREF_KEY_INFINITE_LIFE_END_TIME));
        Assert.Null(Live<GiftRemindDialog>());
        Assert.False(Reg.isHintNotifyHandled || Reg.isNewChapterNotifyHandled || Reg.isUnlimitedEnergyNotifyHandled || Reg.isClueNotifyHandled);
        AssertNoErrors();
    }

    // J05
    [Fact]
    public void PlayOpensTheCurrentChapterAndLevelInTheGameScene()
    {
        // Current chapter 2 level 2, with chapter 1 and level 1 passed; Play must open exactly
        // that position.
        SetProgress(2, 2, 1, 1);
        Load("Home");

        Live<HomeController>().OnPlayButtonClicked();
        FrameLoop.Run(1f);

        Assert.Equal("Game", ActiveScene);
        Assert.NotNull(Live<GameController>());
        Assert.Equal(2, LevelManager.Instance.CurrentChapter);
        Assert.Equal(2, LevelManager.Instance.CurrentLevel);
        AssertNoErrors();
    }

    [Fact]
    public void PlayWithNoHeartsShowsTheEnergyDialogAndStaysHome()
    {
        // An empty wallet whose heart counter starts now, so no elapsed time refills it before
        // Play is pressed.
        PlayerPrefs.SetInt("wallet_hearts", 0);
        PlayerPrefs.SetInt("wallet_heart_counting_start", (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        Load("Home");

        Live<HomeController>().OnPlayButtonClicked();
        FrameLoop.Run(1f);

        Assert.Equal("Home", ActiveScene);
        Assert.NotNull(Live<EnergyDialog>());
    }

    // J06
    [Theory]
    [InlineData("OnPhotoBattleClick", "BattleMain")]
    [InlineData("OnEditorClick", "PhotoEditor")]
    public void HomeOpensTheOtherModes(string handler, string scene)
    {
        Load("Home");

        // Calls the row's handler by name through reflection; GetMethod finds only public methods,
        // and a renamed handler makes it return null so Invoke throws.
        typeof(HomeController).GetMethod(handler).Invoke(Live<HomeController>(), null);
        FrameLoop.Run(0.5f);

        Assert.Equal(scene, ActiveScene);
    }

    private static bool Shown(Component button)
    {
        // Counts a button as shown only when it is active in the hierarchy and its CanvasGroup is
        // not fully transparent, which covers hiding both by deactivation and by fading; a button
        // with no CanvasGroup throws here.
        return button.gameObject.activeInHierarchy && button.GetComponent<CanvasGroup>().alpha > 0f;
    }

    [Fact]
    public void ChallengeIsHiddenWithFewerThanTwoPassedChapters()
    {
        // One passed chapter is below the threshold of two.
        SetProgress(2, 1, 1, 0);
        Load("Home", 3f);

        HomeController home = Live<HomeController>();
        Assert.True(Shown(home.playButton));
        Assert.False(Shown(home.challengeButton));
        // activeSelf false shows that the button's own object is switched off, not merely faded or
        // hidden by a parent.
        Assert.False(home.challengeButton.gameObject.activeSelf);
    }

    [Fact]
    public void ChallengeShowsAndOpensAfterTwoPassedChapters()
    {
        // Two passed chapters meet the threshold, so the button shows and leads to the Challenge
        // scene.
        SetProgress(3, 1, 2, 0);
        Load("Home", 3f);

        HomeController home = Live<HomeController>();
        Assert.True(Shown(home.challengeButton));
        home.OnChallengeClick();
        FrameLoop.Run(0.5f);
        Assert.Equal("Challenge", ActiveScene);
    }

    // J08: through the host, as a player would: the back key, then Quit in the dialog ends the program
    [Fact]
    public void BackOnHomeOpensQuitDialogAndQuittingEndsTheProgram()
    {
        // Keeps the real console streams so the finally block can restore them for later tests.
        TextReader stdin = Console.In;
        TextWriter stdout = Console.Out;
        // Presses back, waits half a second for the quit dialog, then calls its OnQuitClick; after
        // that ReadLine blocks.
        var input = new HeldInput("back", "wait 0.5", "call QuitDialog OnQuitClick");
        var output = new StringWriter();
        try
        {
            Console.SetIn(input);
            Console.SetOut(output);
            // Main runs on a pool thread so the wait below can bound it at 20 seconds instead of
            // hanging if the program never quits.
            Task<int> main = Task.Run(() => Program.Main(new string[0]));

            Assert.True(main.Wait(TimeSpan.FromSeconds(20)), "the program did not end");
            Assert.Equal(0, main.Result);
            // Exit code 0 is required, and the quit is seen in the captured standard output.
            Assert.Contains("Application.Quit", output.ToString());
        }
        finally
        {
            // Release comes first so a ReadLine still waiting on the program thread returns before
            // the streams are swapped back.
            input.Release();
            Console.SetIn(stdin);
            Console.SetOut(stdout);
        }
    }

    // J17
    [Fact]
    public void ChapterListLocksChaptersPastTheFrontierAndUnlocksTheNewOne()
    {
        // Passed chapter 1 and current chapter 2 put the frontier at chapter 2.
        SetProgress(2, 1, 1, 0);
        Load("Home");
        Load("Chapters", 3f);

        ChapterCell[] cells = LiveAll<ChapterCell>();
        Assert.Equal(LevelManager.Instance.ChapterCount, cells.Length);
        // Chapters 1 and 2 are open, 3 and 4 locked.
        Assert.Equal("ooxx", Locks(cells.Select(c => c.cellButton).ToArray()));
        // Covers 001 to 004 in sequence show that the cells come back in chapter order, which the
        // lock string above and the next test's indexing assume.
        Assert.Equal(new[] { "cover_001", "cover_002", "cover_003", "cover_004" }, cells.Select(c => c.coverImage.texture.name));
        Assert.All(cells, c => Assert.NotNull(c.transform.parent));
        // Opening the list stores the frontier chapter under chapter_lock_progress.
        Assert.Equal(2, PlayerPrefs.GetInt("chapter_lock_progress"));
        AssertNoErrors();
    }

    [Theory]
    [InlineData(2, 0, 2, "Game")]
    [InlineData(2, 1, 2, "Levels")]
    [InlineData(2, 0, 1, "Levels")]
    public void ChapterOpensTheGameOnlyForAnUnstartedFrontierChapter(int currentChapter, int passedLevel, int clicked, string scene)
    {
        // The current level is one past the passed level. Row 1: chapter 2 has nothing passed, so
        // clicking it starts the game; row 2: a level of chapter 2 is passed, so its level list
        // opens; row 3: chapter 1 is already passed and also opens its list.
        SetProgress(currentChapter, passedLevel + 1, 1, passedLevel);
        Load("Home");
        Load("Chapters");

        // Picks the cell by chapter number minus one, relying on the chapter-ordered result
        // checked in the previous test.
        LiveAll<ChapterCell>()[clicked - 1].OnClick();
        FrameLoop.Run(1f);

        Assert.Equal(scene, ActiveScene);
        if (scene == "Levels")
        {
            // The level list learns which chapter to show from SceneNavigator.ChapterOrder.
            Assert.Equal(clicked, SceneNavigator.ChapterOrder);
        }
    }

    // J19
    [Theory]
    [InlineData(1, "ooo")]
    [InlineData(2, "oox")]
    [InlineData(3, "xx")]
    public void LevelListUnlocksPassedLevelsAndTheCurrentOne(int chapter, string locks)
    {
        // Chapter 1 is passed, so all three of its cells are open; chapter 2 is open through the
        // current level 2; chapter 3 lies past the frontier and is all locked.
        SetProgress(2, 2, 1, 1);
        Load("Home");

        SceneNavigator.GotoLevelList(chapter);
        FrameLoop.Run(1f);

        Assert.Equal("Levels", ActiveScene);
        LevelCell[] cells = LiveAll<LevelCell>();
        Assert.Equal(locks, Locks(cells.Select(c => c.cellButton).ToArray()));
        Assert.Equal(LevelManager.Instance.GetChapter(chapter).Title, Live<LevelsController>().titleText.text);
        Assert.All(cells, c => Assert.NotNull(c.transform.parent));
        AssertNoErrors();
    }

    [Theory]
    [InlineData(7, false)]
    [InlineData(3, true)]
    public void LevelListHasARowForEachCellOfALongChapterAndItsHiddenLevel(int levels, bool hidden)
    {
        Load("Home");
        ChapterInfo chapter = LevelManager.Instance.GetChapter(1);
        // Replaces chapter 1's levels with the first N levels taken across chapters 1 to 4 in
        // order; adding hidden level 103 should give one more cell, so the rows expect 7 and 4
        // cells.
        chapter.LevelList = Enumerable.Range(1, 4).SelectMany(c => LevelManager.Instance.GetChapter(c).LevelList).Take(levels).ToArray();
        chapter.NewModeLevelInfo = hidden ? LevelManager.Instance.GetNewModeLevelInfo(103) : null;

        SceneNavigator.GotoLevelList(1);
        FrameLoop.Run(1f);

        LevelCell[] cells = LiveAll<LevelCell>();
        Assert.Equal(levels + (hidden ? 1 : 0), cells.Length);
        Assert.All(cells, c => Assert.NotNull(c.transform.parent));
    }

    [Fact]
    public void LevelCellOpensItsLevel()
    {
        // With level 1 of chapter 2 passed, the second cell is level 2; ChapterOrder is set
        // directly because Levels is loaded without going through Chapters.
        SetProgress(2, 1, 1, 1);
        SceneNavigator.ChapterOrder = 2;
        Load("Levels");

        LiveAll<LevelCell>()[1].OnClick();
        FrameLoop.Run(1f);

        Assert.Equal("Game", ActiveScene);
        Assert.Equal(2, LevelManager.Instance.CurrentChapter);
        Assert.Equal(2, LevelManager.Instance.CurrentLevel);
        // The chosen level is also saved under current_lvl.
        Assert.Equal(2, PlayerPrefs.GetInt("current_lvl"));
    }

    // J64
    [Fact]
    public void LevelManagerLoadsTheDataAndNumbersLevelsAcrossChapters()
    {
        // Progress is written before Instance is read, because the asserts expect the manager to
        // report these saved keys.
        SetProgress(3, 2, 2, 1);
        LevelManager levels = LevelManager.Instance;

        Assert.Equal(4, levels.ChapterCount);
        Assert.Equal(15, levels.LevelCount);
        Assert.Equal((3, 2, 2, 1), (levels.CurrentChapter, levels.CurrentLevel, levels.PassedChapter, levels.PassedLevel));
        // Display numbers run across chapters: 8 for chapter 3 level 2 means chapters 1 and 2 hold
        // 6 levels, and the passed position, both chapters plus level 1, gives 7.
        Assert.Equal(8, levels.GetDisplayLevel());
        Assert.Equal(7, levels.GetPassedDisplayLevel());
        // The current level's id matches its display number 8.
        Assert.Equal(8, levels.GetCurrentLevelInfo().Id);
        Assert.Equal(new[] { 6, 6, 7, 7 }, Enumerable.Range(1, 4).Select(c => levels.GetChapter(c).HideLevelCount));
    }

    [Theory]
    [InlineData(1, 4, 0, 3, 2, 1, 1, 0)]   // the saved level is past the chapter's end: the chapter counts as passed
    [InlineData(9, 2, 0, 0, 1, 1, 0, 0)]   // the saved chapter is past the last one: play starts over
    [InlineData(4, 6, 3, 0, 4, 6, 3, 0)]   // past the end of the last chapter stays where it is
    public void LevelManagerMendsSavedProgressThatRanPastTheEnd(int chapter, int level, int passedChapter, int passedLevel,
        int expectedChapter, int expectedLevel, int expectedPassedChapter, int expectedPassedLevel)
    {
        // Progress is written before LevelManager.Instance is read, so the mending rules apply to
        // these values.
        SetProgress(chapter, level, passedChapter, passedLevel);
        LevelManager levels = LevelManager.Instance;

        Assert.Equal((expectedChapter, expectedLevel, expectedPassedChapter, expectedPassedLevel),
            (levels.CurrentChapter, levels.CurrentLevel, levels.PassedChapter, levels.PassedLevel));
    }

    [Fact]
    public void WinningAChaptersLastLevelMovesToTheNextChapterAndSaves()
    {
        // Chapter 1 has 3 levels and 2 are passed, so this win finishes the chapter.
        SetProgress(1, 3, 0, 2);

        // The result is read back from PlayerPrefs, so Win must save it, not only update the
        // manager.
        LevelManager.Instance.Win();

        Assert.Equal((2, 1, 1, 0), (PlayerPrefs.GetInt("current_chapter"), PlayerPrefs.GetInt("current_lvl"),
            PlayerPrefs.GetInt("passed_chapter"), PlayerPrefs.GetInt("passed_lvl")));
    }

    /// <summary>Standard input that gives some lines and then waits, as a player who stops typing.</summary>
    private sealed class HeldInput : TextReader
    {
        private readonly string[] lines;
        /// <summary>
        /// Stays unset until Release, so a reader past the last line waits instead of seeing end of
        /// input.
        /// </summary>
        private readonly ManualResetEventSlim released = new ManualResetEventSlim();
        private int next;

        public HeldInput(params string[] lines)
        {
            this.lines = lines;
        }

        /// <summary>
        /// Hands out the scripted lines in order, then blocks until Release and returns null, which
        /// a TextReader uses to signal end of input.
        /// </summary>
        public override string ReadLine()
        {
            if (next < lines.Length)
            {
                return lines[next++];
            }
            released.Wait();
            return null;
        }

        public void Release()
        {
            released.Set();
        }
    }
}

/*
 * These tests drive the hidden-chapter feature through the game's own scenes and the
 * HideChapterManager singleton. They check which scene and first level each chapter opens, and how
 * per-chapter progress under "hide_chapter_<id>" and the shared "hide_chapter_current_order"
 * change on wins. They also check what the win page, its teaser and the chapter-clear dialog show.
 * PlayerPrefs are set before Load so the loaded scene reads them. Time passes only through
 * FrameLoop.Run, so anything asserted after an animation or scene change needs enough frames run
 * first.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class HiddenChapterTests : GameTest
{
    // hide_chapters.json in file order: 6 (Christmas), 1 (normal levels 11, 12 and poster level 103), 2 (new mode 101, 102).
    private static HideChapterManager Manager
    {
        get { return Singleton<HideChapterManager>.Instance; }
    }

    /// <summary>Starts a hidden chapter as its carousel cell or the reminder's Play button does.</summary>
    private static bool Enter(int id)
    {
        // The chapter's order is passed along with its id, so entering also records the current
        // order; the test at 53 checks that the saved order equals GetChapterOrder(id).
        Manager.SetHideChapter(id, Manager.GetChapterOrder(id));
        // The result is taken before any frames run; it is false when the chapter has no level
        // left, as in the test at 81.
        bool entered = Manager.GotoHideLevel();
        FrameLoop.Run(3f);
        return entered;
    }

    /// <summary>Lets the story animation on screen play to its end.</summary>
    private static void FinishAnimation()
    {
        FrameLoop.Run(5f);
    }

    [Fact]
    public void CarouselStaysHiddenOutsideChristmasTestMode()
    {
        Load("Chapters");

        // FindObjectsOfTypeAll also returns inactive objects, so the deactivated carousel can
        // still be found and checked; Object.FindObjectOfType would skip it.
        HideChaptersController carousel = Resources.FindObjectsOfTypeAll<HideChaptersController>()[0];
        Assert.False(carousel.gameObject.activeSelf);
        Assert.Null(Live<HideChapterCell>());
        // Only the carousel writes this key, so its absence shows the carousel never ran its
        // setup.
        Assert.False(PlayerPrefs.HasKey("hide_chapter_lock_progress"));
    }

    [Theory]
    [InlineData(6, "ChristmasGame")]
    [InlineData(1, "HideGame")]
    [InlineData(2, "NewModeGame")]
    public void EnteringAHiddenChapterOpensItsFirstLevelByType(int id, string scene)
    {
        Load("Home");

        Assert.True(Enter(id));

        Assert.Equal(scene, Scene);
        Assert.Equal(Manager.GetChapterOrder(id), PlayerPrefs.GetInt("hide_chapter_current_order"));
        // Each chapter type reports its current level through a different object, so the
        // first-level check is chosen by id.
        switch (id)
        {
            case 6:
                Assert.Equal(1, ChristmasLevelManager.Instance.CurrentLevel);
                break;
            case 1:
                Assert.Equal(11, SceneNavigator.LevelInfo.Id);
                // Chapter 1's level list holds only its normal levels 11 and 12; the poster level
                // 103 is not part of it.
                Assert.Equal(new[] { 11, 12 }, System.Array.ConvertAll(SceneNavigator.ChapterInfo.LevelList, l => l.Id));
                break;
            case 2:
                Assert.Equal(101, LevelManager.Instance.CurrentHiddenLevel);
                break;
        }
    }

    [Fact]
    public void ProgressPicksTheNextLevelAndAFinishedChapterMovesTheOrderOn()
    {
        // A progress of 1 means one level is done, so entering chapter 2 picks its second level,
        // 102, rather than 101.
        PlayerPrefs.SetInt("hide_chapter_2", 1);
        Load("Home");

        Assert.True(Enter(2));
        Assert.Equal(102, LevelManager.Instance.CurrentHiddenLevel);

        // This win moves progress from 1 to 2, the count of chapter 2's levels, so no level is
        // left and GotoHideLevel refuses.
        Manager.Win();
        Assert.Equal(2, PlayerPrefs.GetInt("hide_chapter_2"));
        Assert.Null(Manager.GetHideLevel());
        Assert.False(Manager.GotoHideLevel());
        // hidden chapter 2 is the last one: the order stays on it
        Assert.Equal(2, PlayerPrefs.GetInt("hide_chapter_current_order"));

        Manager.SetHideChapter(1, Manager.GetChapterOrder(1));
        // Chapter 1 has two normal levels, so these two wins take its progress from 0 to 2.
        Manager.Win();
        Manager.Win();
        Manager.TrySetChapterOrder();
        Assert.Equal(2, PlayerPrefs.GetInt("hide_chapter_1"));
        Assert.Equal(1, PlayerPrefs.GetInt("hide_chapter_current_order"));
    }

    [Theory]
    [InlineData("{\"levels\": [1, 2], \"hidden_level\": 101}", 3)]
    [InlineData("{\"levels\": null, \"hidden_level\": 101}", 1)]
    public void AChapterNamingAHiddenLevelKeepsItAfterItsLevels(string node, int order)
    {
        LevelManager levels = LevelManager.Instance;
        // The expected Order is the chapter's level count plus one: with levels [1, 2] that gives
        // 3, and with null levels it gives 1.
        ChapterInfo chapter = ChapterInfo.ParseChapterInfo(levels.levelInfos, SimpleJSON.JSON.Parse(node), 0, levels.newModeLevelInfos);

        Assert.Equal(101, chapter.NewModeLevelInfo.Id);
        Assert.Equal(order, chapter.NewModeLevelInfo.Order);
    }

    [Fact]
    public void HiddenChapterProgressIsKeptPerChapter()
    {
        // Selected without an order, the chapter's progress changes while the current-order key is
        // left alone.
        Manager.SetHideChapter(2);
        Manager.Win();
        Assert.Equal(1, PlayerPrefs.GetInt("hide_chapter_2"));
        Assert.Equal(0, PlayerPrefs.GetInt("hide_chapter_1"));
        Assert.Equal(102, Manager.GetHideLevel().id);

        // Home leaves the hidden chapter; the progress stays
        Manager.SetHideChapter(-1);
        // An id of -1 leaves hidden-chapter mode, while each chapter's saved progress key is kept.
        Assert.False(Manager.IsHideChapter());
        Manager.SetHideChapter(2);
        Assert.Equal(102, Manager.GetHideLevel().id);

        // a finished chapter starts again from its first level
        Manager.Win();
        // Progress reached 2 on the last win, which finishes chapter 2; selecting it again resets
        // the key to 0 and the next level back to 101.
        Manager.SetHideChapter(2);
        Assert.Equal(0, PlayerPrefs.GetInt("hide_chapter_2"));
        Assert.Equal(101, Manager.GetHideLevel().id);
    }

    [Fact]
    public void HideGameLevelOpensWithTheSynopsisAndItsWinShowsTheWinDialog()
    {
        Load("Home");
        Enter(1);

        // Instantiated prefabs carry Unity's "(Clone)" suffix, so the name identifies which story
        // animation is on screen.
        Assert.Equal("Synopsis_001(Clone)", Live<Destroyable>().name);
        FinishAnimation();
        Assert.Null(Live<Destroyable>());

        GameEvents.GameWinEvent.Invoke();
        FrameLoop.Run(6f);

        Assert.Equal(1, PlayerPrefs.GetInt("hide_chapter_1"));
        // A hidden chapter win advances only that chapter's key; the story's passed_lvl stays 0.
        Assert.Equal(0, PlayerPrefs.GetInt("passed_lvl"));
        // the win page shows the hidden chapter's two clues, the first one collected
        WinDialog win = Live<WinDialog>();
        // This translucent black marks a clue not yet collected. The collected clue's image sits
        // one level deeper in the hierarchy, and the third clue slot is hidden because this
        // chapter has two clues.
        Color uncollected = new Color(0f, 0f, 0f, 0.6f);
        Assert.NotEqual(uncollected, win.clues[0].transform.GetChild(0).GetChild(0).GetComponent<Image>().color);
        Assert.Equal(uncollected, win.clues[1].transform.GetChild(0).GetComponent<Image>().color);
        Assert.False(win.clues[2].gameObject.activeSelf);
        AssertNoErrors();
    }

    [Fact]
    public void PosterChapterEndsWithItsNewModeLevel()
    {
        // Starting at progress 1 opens level 12, the last normal level, which has no opening
        // synopsis.
        PlayerPrefs.SetInt("hide_chapter_1", 1);
        Load("Home");
        Enter(1);
        Assert.Equal(12, SceneNavigator.LevelInfo.Id);
        Assert.Null(Live<Destroyable>());

        // the last normal level: the ending, then the win page, whose Next opens the poster level
        GameEvents.GameWinEvent.Invoke();
        FrameLoop.Run(6f);
        Assert.Equal("End_000(Clone)", Live<Destroyable>().name);
        FinishAnimation();
        Live<WinDialog>().OnNextClick();
        FrameLoop.Run(3f);
        Assert.Equal("NewModeGame", Scene);
        Assert.Equal(103, LevelManager.Instance.CurrentHiddenLevel);

        // the poster level: its own ending, then the win page, whose Next leads to the chapters
        GameEvents.GameWinEvent.Invoke();
        FrameLoop.Run(2f);
        Assert.Equal("End_103(Clone)", Live<Destroyable>().name);
        FinishAnimation();
        Live<WinDialog>().OnNextClick();
        FrameLoop.Run(2f);
        Assert.Equal("Chapters", Scene);
        // Progress 3 counts the two normal levels plus the poster level.
        Assert.Equal(3, PlayerPrefs.GetInt("hide_chapter_1"));
        Assert.Equal(1, PlayerPrefs.GetInt("hide_chapter_current_order"));
    }

    /// <summary>Wins a level of story chapter 2 (linked to hidden chapter 1) and returns its win page.</summary>
    private WinDialog WinChapterTwoLevel(int level, int lockProgress)
    {
        // These keys place the player on the given level of chapter 2 with the previous level
        // passed, so Home's Play button opens that level.
        PlayerPrefs.SetInt("passed_chapter", 1);
        PlayerPrefs.SetInt("current_chapter", 2);
        PlayerPrefs.SetInt("current_lvl", level);
        PlayerPrefs.SetInt("passed_lvl", level - 1);
        PlayerPrefs.SetInt("hide_chapter_lock_progress", lockProgress);
        CPlayerPrefs.SetBool("is_rate_us", true);
        Load("Home");
        Live<HomeController>().OnPlayButtonClicked();
        FrameLoop.Run(3f);
        GameEvents.GameWinEvent.Invoke();
        FrameLoop.Run(6f);
        return Live<WinDialog>();
    }

    [Fact]
    public void WinPageTeaserAtTheChapterEndLeadsIntoTheHiddenChapter()
    {
        // Level 3 with a lock progress of 0 is the case where the teaser offers PLAY and leads
        // into hidden chapter 1.
        NewModeGuide guide = WinChapterTwoLevel(3, 0).newModeGuide;

        Assert.True(guide.gameObject.activeSelf);
        Assert.Equal("PLAY", guide.progressText.text);
        Assert.Equal(0, PlayerPrefs.GetInt("hide_chapter_current_order"));
        guide.OnClickView();
        NewModeReminderDialog reminder = Live<NewModeReminderDialog>();
        Assert.Equal("The Night Watchman", reminder.titleText.text);

        reminder.OnPlayClicked();
        FrameLoop.Run(3f);
        Assert.Equal("HideGame", Scene);
        Assert.Equal(11, SceneNavigator.LevelInfo.Id);
        AssertNoErrors();
    }

    [Theory]
    [InlineData(3, 1, false)]
    [InlineData(1, 0, true)]
    public void WinPageTeaserShowsOnlyForTheNextHiddenChapterToUnlock(int level, int lockProgress, bool shown)
    {
        // hide_chapter_lock_progress is written only by the carousel (Christmas test mode)
        NewModeGuide guide = WinChapterTwoLevel(level, lockProgress).newModeGuide;

        Assert.Equal(shown, guide.gameObject.activeSelf);
        if (shown)
        {
            // Here the teaser shows a progress count instead of PLAY, and clicking it opens the
            // unlock dialog, not the reminder.
            Assert.Equal("4/6", guide.progressText.text);
            guide.OnClickView();
            Assert.Null(Live<NewModeReminderDialog>());
            Assert.Equal("Open challenge levels at the end of the chapter", Live<NewModeGuideUnlockDialog>().text.text);
        }
    }

    [Fact]
    public void ChapterClearCelebratesTheEndOfANewModeChapter()
    {
        PlayerPrefs.SetInt("hide_chapter_2", 1);
        Load("Home");
        Enter(2);

        GameEvents.GameWinEvent.Invoke();
        FrameLoop.Run(2f);
        ChapterClearDialog clear = Live<ChapterClearDialog>();
        // nextBtn is a non-public field read through reflection, so renaming it in
        // ChapterClearDialog breaks this test at run time.
        Button next = (Button)typeof(ChapterClearDialog).GetField("nextBtn", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(clear);
        Assert.False(next.gameObject.activeSelf);
        // The Next button appears only after the celebration has played, so it is hidden at first
        // and shown after six more seconds.
        FrameLoop.Run(6f);
        Assert.True(next.gameObject.activeSelf);

        next.onClick.Invoke();
        FrameLoop.Run(1f);
        Assert.Equal("Chapters", Scene);
        Assert.Equal(2, PlayerPrefs.GetInt("hide_chapter_2"));
    }
}

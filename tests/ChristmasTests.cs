/*
 * Plays the Christmas event, starting it from its home scene or through hidden chapter 6. It taps
 * clues, uses the pause dialog and its buttons, and follows the win and clear dialogs. It also
 * checks how wins move the saved level and chapter. A tap is a mouse press on one frame and a
 * release on the next, at Scenes.CluePositions. Clue progress is read from the ChristmasClueItem
 * objects that carry a level id. Some tests change the clues of a loaded level prefab before
 * playing, and dialog buttons are reached by field name through reflection.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ChristmasTests : GameTest
{
    /// <summary>The clues host/ lays out in a level prefab, in the order of the level data.</summary>
    private static BaseClue[] LevelClues(int level)
    {
        // The level number is padded to three digits, so level 2 gives Christmas/Levels/Level_002.
        // The tests that change these clues expect the level played afterwards to use the changed
        // values.
        return Resources.Load<ChristmasGameArea>(string.Format("Christmas/Levels/Level_{0:000}", level)).GetComponentsInChildren<BaseClue>();
    }

    private static void TapAt(Vector2 at)
    {
        // The press is held for one frame, then released, and 0.2 s of frames let the game react.
        Input.SetMouse(at, true);
        FrameLoop.Tick();
        Input.SetMouse(at, false);
        FrameLoop.Run(0.2f);
    }

    private static ChristmasClueItem[] ClueItems()
    {
        // Items with level id 0 are left out, and the rest are sorted by clue id so index 0 is the
        // level's first clue.
        return Object.FindObjectsOfType<ChristmasClueItem>().Where(x => x.levelId != 0).OrderBy(x => x.clueId).ToArray();
    }

    private static void Press(Dialog dialog, string button)
    {
        // Public and non-public instance fields are searched. A wrong name gives a null FieldInfo,
        // and the next line then throws.
        FieldInfo f = dialog.GetType().GetField(button, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        ((Button)f.GetValue(dialog)).onClick.Invoke();
    }

    private void PlayHiddenChristmasLevel(int progress)
    {
        // The chapter 6 progress picks the Christmas level to play: 0 leads into level 1 and 1
        // into level 2, as the tests below show.
        CPlayerPrefs.SetInt("hide_chapter_6", progress);
        Load("Home");
        HideChapterManager.Instance.SetHideChapter(6);
        HideChapterManager.Instance.GotoHideLevel();
        FrameLoop.Run(1f);
    }

    [Fact]
    public void TheChristmasHomeStartsTheEventGame()
    {
        Load("Home");
        Load("ChristmasHome");

        Live<ChristmasHomeController>().OnStartGameClicked();
        FrameLoop.Run(1f);

        Assert.Equal("ChristmasGame", SceneManager.GetActiveScene().name);
        Assert.NotNull(Live<ChristmasController>());
        // The labels count what is left to find: the first clue of level 1 has two objects and the
        // second has one.
        Assert.Equal(new[] { "2", "1" }, ClueItems().Select(x => x.text.GetComponent<Text>().text));
        AssertNoErrors();
    }

    [Fact]
    public void ALevelOfTheSecondChapterShowsItsOwnClues()
    {
        // With chapter 1 passed and chapter 2 current, the start opens chapter 2's first level,
        // which is level 3 in the clue data.
        PlayerPrefs.SetInt("christmas_passed_chapter", 1);
        PlayerPrefs.SetInt("christmas_current_chapter", 2);
        Load("Home");
        Load("ChristmasHome");

        Live<ChristmasHomeController>().OnStartGameClicked();
        FrameLoop.Run(1f);

        Assert.Equal(3, ClueItems()[0].levelId);
        Assert.Equal("level_003_clue_001", ClueItems()[0].clueImage.sprite.name);
    }

    [Fact]
    public void FindingEveryClueWinsTheLevel()
    {
        PlayHiddenChristmasLevel(0);
        Assert.Equal("ChristmasGame", SceneManager.GetActiveScene().name);

        TapAt(Scenes.CluePositions[0]);
        // A second tap on the same object must not count again, so the first clue still shows 1
        // left.
        TapAt(Scenes.CluePositions[0]);
        Assert.Equal("1", ClueItems()[0].text.GetComponent<Text>().text);
        // The first clue's other object completes it, while the second clue stays open and the
        // level is still 1.
        TapAt(Scenes.CluePositions[1]);
        Assert.True(ClueItems()[0].isFinded);
        Assert.False(ClueItems()[1].isFinded);
        Assert.Equal(1, ChristmasLevelManager.Instance.CurrentLevel);

        TapAt(Scenes.CluePositions[2]);
        // The last clue wins the level. After 2.5 s the current level is saved as 2, level 1 is
        // passed, chapter 6 progress has moved from 0 to 1, and the win dialog is up.
        FrameLoop.Run(2.5f);

        Assert.True(ClueItems()[1].isFinded);
        Assert.Equal(2, PlayerPrefs.GetInt("christmas_current_lvl"));
        Assert.Equal(1, PlayerPrefs.GetInt("christmas_passed_lvl"));
        Assert.Equal(1, CPlayerPrefs.GetInt("hide_chapter_6"));
        Assert.NotNull(Live<ChristmasWinDialog>());
        AssertNoErrors();
    }

    [Theory]
    [InlineData(true, 2, false)]  // a target clue is found at its end status
    [InlineData(true, 3, true)]
    [InlineData(false, 3, false)] // a clue that is no target is never found
    public void AClueIsFoundAtTheEndOfItsStates(bool target, int taps, bool found)
    {
        // The first clue of level 2 is changed to need three states before loading, and each row
        // sets whether it is a target. Two taps leave a target one state short and three complete
        // it. A clue that is not a target stays unfound, so no clear dialog follows.
        BaseClue clue = LevelClues(2)[0];
        clue.endStatus = 3;
        clue.isTarget = target;
        PlayHiddenChristmasLevel(1);

        for (int i = 0; i < taps; i++)
        {
            TapAt(Scenes.CluePositions[0]);
        }

        Assert.Equal(found, ClueItems()[0].isFinded);
        FrameLoop.Run(2.5f);
        Assert.Equal(found, Live<ChristmasClearDialog>() != null);
    }

    [Fact]
    public void TheTopmostClueTakesTheTap()
    {
        // The clue at index 2 of level 1 is moved 50 units up and right of the first clue and
        // drawn above it with sorting order 5.
        BaseClue sock = LevelClues(1)[2];
        sock.transform.position = Scenes.CluePositions[0] + new Vector2(50, 50);
        sock.GetComponent<SpriteRenderer>().sortingOrder = 5;
        PlayHiddenChristmasLevel(0);

        // The tap lands halfway between the two. Only the higher-sorted clue takes it, so the
        // first clue keeps 2 left and the moved one completes the second clue.
        TapAt(Scenes.CluePositions[0] + new Vector2(25, 25));

        Assert.Equal("2", ClueItems()[0].text.GetComponent<Text>().text);
        Assert.True(ClueItems()[1].isFinded);
    }

    [Fact]
    public void PauseStopsTheGameUntilContinue()
    {
        PlayHiddenChristmasLevel(0);

        Live<ChristmasController>().OnPauseClicked();
        FrameLoop.Run(0.5f);
        // A time scale of 0 holds game time still until Continue puts it back to 1.
        Assert.Equal(0f, Time.timeScale);
        ChristmasPauseDialog dialog = Live<ChristmasPauseDialog>();

        Press(dialog, "btnContinue");
        FrameLoop.Run(1f);

        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Live<ChristmasPauseDialog>());
        Assert.Equal("ChristmasGame", SceneManager.GetActiveScene().name);
        AssertNoErrors();
    }

    [Fact]
    public void TheSoundAndMusicButtonsTurnEachItsOwnOffAndOn()
    {
        PlayHiddenChristmasLevel(0);
        Live<ChristmasController>().OnPauseClicked();
        FrameLoop.Run(0.5f);
        ChristmasPauseDialog dialog = Live<ChristmasPauseDialog>();

        // Each button flips only its own setting: sound, then music and sound again, end with
        // music quiet and sound on.
        Press(dialog, "btnSound");
        // Each default passed to GetBool is the opposite of the expected value, so a key that was
        // never written fails the assert.
        Assert.True(CPlayerPrefs.GetBool("is_quiet_sound", false));
        Assert.False(CPlayerPrefs.GetBool("is_quiet_music", true));

        Press(dialog, "btnMusic");
        Press(dialog, "btnSound");
        Assert.False(CPlayerPrefs.GetBool("is_quiet_sound", true));
        Assert.True(CPlayerPrefs.GetBool("is_quiet_music", false));
    }

    [Theory]
    [InlineData("btnLevelList", "Chapters")]
    [InlineData("btnHome", "Home")]
    public void TheLevelListAndHomeButtonsLeaveTheGame(string button, string scene)
    {
        PlayHiddenChristmasLevel(0);
        Live<ChristmasController>().OnPauseClicked();
        FrameLoop.Run(0.5f);
        // Checked before leaving, so an error from opening the pause dialog is caught here and not
        // blamed on the button.
        AssertNoErrors();

        Press(Live<ChristmasPauseDialog>(), button);
        FrameLoop.Run(1f);

        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        // Leaving from the pause must restore the time scale, or the next scene would stay frozen
        // at 0.
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void TheWinDialogGoesOnToTheNextHiddenLevel()
    {
        PlayHiddenChristmasLevel(0);
        TapAt(Scenes.CluePositions[0]);
        TapAt(Scenes.CluePositions[1]);
        TapAt(Scenes.CluePositions[2]);
        FrameLoop.Run(2.5f);
        // Captured before Next so the test can show this controller is gone, even though the scene
        // name is ChristmasGame again.
        ChristmasController played = Live<ChristmasController>();

        Live<ChristmasWinDialog>().OnNextClick();
        FrameLoop.Run(1f);

        Assert.Equal("ChristmasGame", SceneManager.GetActiveScene().name);
        Assert.True(played == null);
        Assert.Equal(2, ChristmasLevelManager.Instance.CurrentLevel);
        // Level 2 has a single clue with one object to find.
        Assert.Equal(new[] { "1" }, ClueItems().Select(x => x.text.GetComponent<Text>().text));
        AssertNoErrors();
    }

    [Fact]
    public void TheClearDialogEndsTheHiddenChapter()
    {
        // Level 2's one clue falls with one tap, and clearing it moves chapter 6 progress to 2.
        PlayHiddenChristmasLevel(1);
        TapAt(Scenes.CluePositions[0]);
        FrameLoop.Run(2.5f);
        Assert.Equal(2, CPlayerPrefs.GetInt("hide_chapter_6"));
        ChristmasClearDialog dialog = Live<ChristmasClearDialog>();
        // Six seconds pass before the next button is expected to be showing.
        FrameLoop.Run(6f);
        AssertNoErrors();
        Assert.True(Field<Button>(dialog, "nextBtn").gameObject.activeSelf);

        Press(dialog, "nextBtn");
        FrameLoop.Run(1f);

        Assert.Equal("Chapters", SceneManager.GetActiveScene().name);
        // Leaving moves the hidden-chapter order one past chapter 6's own order.
        Assert.Equal(HideChapterManager.Instance.GetChapterOrder(6) + 1, CPlayerPrefs.GetInt("hide_chapter_current_order"));
    }

    [Fact]
    public void WinsAdvanceTheLevelThenTheChapterAndWrapAround()
    {
        ChristmasLevelManager levels = ChristmasLevelManager.Instance;
        Assert.Equal(1, levels.GetDisplayLevel());

        // Saved reads (current chapter, current level, passed chapter, passed level). The first
        // win passes chapter 1 level 1 and moves on to level 2.
        levels.Win();
        Assert.Equal((1, 2, 0, 1), Saved());
        Assert.Equal(2, levels.GetDisplayLevel());

        // Winning level 2 passes chapter 1 and starts chapter 2 at level 1. Its display number 11
        // fits ten numbers per chapter: (2 - 1) × 10 + 1.
        levels.Win();
        Assert.Equal((2, 1, 1, 0), Saved());
        Assert.Equal(11, levels.GetDisplayLevel());

        // Winning chapter 2's only level passes that chapter and wraps the current position back
        // to chapter 1, level 1.
        levels.Win();
        Assert.Equal((1, 1, 2, 0), Saved());
        Assert.Equal(1, levels.GetDisplayLevel());
    }

    [Fact]
    public void ReplayingAPassedLevelKeepsTheProgress()
    {
        PlayerPrefs.SetInt("christmas_passed_chapter", 1);
        PlayerPrefs.SetInt("christmas_current_chapter", 1);
        ChristmasLevelManager levels = ChristmasLevelManager.Instance;

        levels.Win();
        // Replaying keeps the passed chapter at 1 and the passed level at 0, where a first play
        // saves (0, 1).
        Assert.Equal((1, 2, 1, 0), Saved());
        levels.Win();

        Assert.Equal((2, 1, 1, 0), Saved());
        Assert.Equal(11, levels.GetDisplayLevel());
        // Passed chapter 1 with passed level 0 shows as 10, one below the current 11.
        Assert.Equal(10, levels.GetPassedDisplayLevel());
    }

    private static (int chapter, int level, int passedChapter, int passedLevel) Saved()
    {
        return (PlayerPrefs.GetInt("christmas_current_chapter"), PlayerPrefs.GetInt("christmas_current_lvl"),
            PlayerPrefs.GetInt("christmas_passed_chapter"), PlayerPrefs.GetInt("christmas_passed_lvl"));
    }
}

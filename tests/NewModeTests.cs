/*
 * Plays the hidden-chapter new modes (memory, finding spots, choosing an option and dress-up) from
 * Home and counts their outcomes through GameEvents. The constructor hooks listeners onto the win
 * and fail events, so each test reads wins and fails after letting frames run with FrameLoop.
 * EnterModeChapter and EnterPosterLevel set the hidden-chapter progress and go through
 * HideChapterManager before a level is played; Tap and TapWindow turn a point in a picture's local
 * space into a pointer click. Timings are asserted as windows: no outcome at one time, then an
 * outcome a few seconds later.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class NewModeTests : GameTest
{
    /// <summary>
    /// Raised by the win and fail listeners; each test class instance starts both at zero.
    /// </summary>
    private int wins;
    private int fails;

    public NewModeTests()
    {
        // A new player has not failed a new-mode level yet.
        Reg.isNewModePlayFirstFail = true;

        GameEvents.GameWinEvent.AddListener(() => wins++);
        GameEvents.GameFailEvent.AddListener(() => fails++);
    }

    /// <summary>Enters hidden chapter 2 (new mode: 101, 102) at a progress, as its Play button does.</summary>
    private static void EnterModeChapter(int progress)
    {
        // Progress 0 enters level 101, a memory level, and progress 1 enters level 102, a find
        // level.
        PlayerPrefs.SetInt("hide_chapter_2", progress);
        HideChapterManager manager = Singleton<HideChapterManager>.Instance;
        manager.SetHideChapter(2, manager.GetChapterOrder(2));
        manager.GotoHideLevel();
        // Three seconds let the scene load and the level begin before the caller acts.
        FrameLoop.Run(3f);
    }

    /// <summary>Reaches hidden chapter 1's poster level (103) once its two levels are won, as WinDialog's Next does.</summary>
    private static void EnterPosterLevel()
    {
        HideChapterManager manager = Singleton<HideChapterManager>.Instance;
        manager.SetHideChapter(1, manager.GetChapterOrder(1));
        // Progress 2 marks both levels won, so GotoHideLevel finds nothing left and returns false;
        // the poster level is then opened by its index.
        PlayerPrefs.SetInt("hide_chapter_1", 2);
        Assert.False(manager.GotoHideLevel());
        SceneNavigator.GotoHiddenLevel(manager.GetHideChapter().NewModeLevelIndex, false);
        FrameLoop.Run(3f);
    }

    private static void Tap(IPointerClickHandler area, Transform picture, Vector2 at)
    {
        // Turns the local point into world space and uses it as the screen position, with press
        // and release at the same spot.
        Vector2 screen = picture.TransformPoint(at);
        area.OnPointerClick(new PointerEventData(EventSystem.current) { position = screen, pressPosition = screen });
    }


    private static void TapWindow(int index)
    {
        NewModePictureArea area = Live<NewModePictureArea>();
        // Window 1 is the remembered one and window 2 is wrong, as the win and fail tests use
        // them.
        Tap(area, area.answerTransform, Scenes.MemoryWindows[index]);
    }

    [Fact]
    public void MemoryLevelWonByTappingTheRememberedWindow()
    {
        Load("Home");
        EnterModeChapter(0);
        Assert.Equal("NewModeGame", SceneManager.GetActiveScene().name);
        Assert.NotNull(Live<GameMemoryMode>());
        // The answer picture stays hidden while the player memorises; after 10 s it is shown and
        // taps count.
        Assert.False(Live<NewModePictureArea>().answerTransform.gameObject.activeSelf);

        FrameLoop.Run(10f);
        Assert.True(Live<NewModePictureArea>().answerTransform.gameObject.activeSelf);
        TapWindow(1);
        FrameLoop.Run(2f);

        Assert.Equal(1, wins);
        // The win moves chapter 2's saved progress from 0 to 1.
        Assert.Equal(1, PlayerPrefs.GetInt("hide_chapter_2"));
        Assert.Equal("CORRECT ANSWER", Live<NewModeResultDialog>().titleText.text);
        AssertNoErrors();
    }

    [Fact]
    public void PauseStopsTheAnswerClockUntilThePlayerContinues()
    {
        Load("Home");
        EnterModeChapter(0);
        FrameLoop.Run(10f);

        Live<NewModeGameController>().OnPauseClick();
        FrameLoop.Run(1f);
        PauseDialog pause = Live<PauseDialog>();
        // The pause dialog hides its feedback button in this mode.
        Assert.False(((Button)Field<object>(pause, "btnFeedback")).gameObject.activeSelf);
        // A tap while paused is ignored, and 40 s of pause neither wins nor fails, so the answer
        // clock is stopped.
        TapWindow(1);
        FrameLoop.Run(40f);
        Assert.Equal(0, wins + fails);

        ((Button)Field<object>(pause, "btnContinue")).onClick.Invoke();
        // After Continue, 25 s pass with no fail and the fail comes within 10 more, the same
        // window in which an unpaused memory level times out between 35 and 40 s after entry.
        FrameLoop.Run(25f);
        Assert.Equal(0, fails);
        FrameLoop.Run(10f);
        Assert.Equal(1, fails);
    }

    /// <summary>
    /// The ways of playing a level used by NewModeRulesDecideWinOrFail.
    /// </summary>
    public enum Play
    {
        MemoryWrongWindow,
        MemoryTimeRunsOut,
        FindAllSpots,
        FindTimeRunsOut,
        SelectionRightOption,
        SelectionWrongOption,
        SelectionWrongThenRightOption
    }

    [Theory]
    [InlineData(Play.MemoryWrongWindow, false)]
    [InlineData(Play.MemoryTimeRunsOut, false)]
    [InlineData(Play.FindAllSpots, true)]
    [InlineData(Play.FindTimeRunsOut, false)]
    [InlineData(Play.SelectionRightOption, true)]
    [InlineData(Play.SelectionWrongOption, false)]
    [InlineData(Play.SelectionWrongThenRightOption, false)]
    public void NewModeRulesDecideWinOrFail(Play play, bool won)
    {
        Load("Home");
        switch (play)
        {
            case Play.MemoryWrongWindow:
                EnterModeChapter(0);
                FrameLoop.Run(10f);
                // A wrong window fails at once.
                TapWindow(2);
                break;
            case Play.MemoryTimeRunsOut:
                EnterModeChapter(0);
                // No fail at 35 s, one fail by 40 s.
                FrameLoop.Run(35f);
                Assert.Equal(0, fails);
                FrameLoop.Run(5f);
                break;
            case Play.FindAllSpots:
                EnterModeChapter(1);
                PictureFindArea area = Live<PictureFindArea>();
                // The first spot tapped twice leaves the level open, so a found spot counts only
                // once; the second spot completes it.
                Tap(area, area.rawImage.transform, Scenes.FindSpots[0]);
                Tap(area, area.rawImage.transform, Scenes.FindSpots[0]);
                Assert.Equal(0, wins);
                Tap(area, area.rawImage.transform, Scenes.FindSpots[1]);
                break;
            case Play.FindTimeRunsOut:
                EnterModeChapter(1);
                PictureFindArea findArea = Live<PictureFindArea>();
                // One of the two spots is found, then the clock decides: still running at 25 s,
                // failed by 30 s.
                Tap(findArea, findArea.rawImage.transform, Scenes.FindSpots[1]);
                FrameLoop.Run(25f);
                Assert.Equal(0, fails);
                FrameLoop.Run(5f);
                break;
            case Play.SelectionRightOption:
            case Play.SelectionWrongOption:
            case Play.SelectionWrongThenRightOption:
                EnterPosterLevel();
                SelectionModeGameArea selection = Live<SelectionModeGameArea>();
                // An option picked in the first 12 s changes nothing, as the assert shows.
                selection.options[1].OnClick();
                Assert.Equal(0, wins + fails);
                FrameLoop.Run(12f);
                // Index 1 is the right option; a wrong pick fails at once, so a later right pick
                // no longer wins.
                selection.options[play == Play.SelectionRightOption ? 1 : 0].OnClick();
                if (play == Play.SelectionWrongThenRightOption)
                {
                    selection.options[1].OnClick();
                }
                break;
        }
        // Gives the win or fail event two seconds to be raised.
        FrameLoop.Run(2f);

        Assert.Equal(won ? 1 : 0, wins);
        Assert.Equal(won ? 0 : 1, fails);
        AssertNoErrors();
    }

    [Theory]
    [InlineData(0)] // memory
    [InlineData(1)] // find
    public void ATimedOutLevelFailsOnceThoughThePlayerPausesAfter(int progress)
    {
        Load("Home");
        EnterModeChapter(progress);
        // By 40 s either level has timed out once; a pause and Continue afterwards must not raise
        // a second fail.
        FrameLoop.Run(40f);
        Assert.Equal(1, fails);

        Live<NewModeGameController>().OnPauseClick();
        FrameLoop.Run(1f);
        ((Button)Field<object>(Live<PauseDialog>(), "btnContinue")).onClick.Invoke();
        FrameLoop.Run(3f);

        Assert.Equal(1, fails);
    }

    private static NewModeResultDialog FailMemoryLevel()
    {
        // Waits out the 10 s memorising phase, taps the wrong window and returns the result
        // dialog.
        FrameLoop.Run(10f);
        TapWindow(2);
        FrameLoop.Run(2f);
        return Live<NewModeResultDialog>();
    }

    [Fact]
    public void FailedLevelOffersRetryAndAfterASecondFailureItsAnswer()
    {
        Load("Home");
        EnterModeChapter(0);
        NewModeResultDialog result = FailMemoryLevel();
        // The first failure offers only the large retry button.
        Assert.Equal("WRONG ANSWER", result.titleText.text);
        Assert.False(result.answerBtn.gameObject.activeSelf);
        Assert.True(result.largeRetryBtn.gameObject.activeSelf);

        result.OnRertyBtnClicked();
        FrameLoop.Run(3f);
        Assert.Null(Live<NewModeResultDialog>());
        // Retry reloads level 101.
        Assert.Equal(101, LevelManager.Instance.CurrentHiddenLevel);
        result = FailMemoryLevel();
        // The second failure adds the answer button beside the normal retry.
        Assert.True(result.answerBtn.gameObject.activeSelf);
        Assert.True(result.retryBtn.gameObject.activeSelf);

        result.OnAnswerClick();
        NewModeAnswerDialog answer = Live<NewModeAnswerDialog>();
        // The answer dialog shows its text one page at a time and moves on with Next.
        Assert.Equal("The second window was open.", answer.answerText.text);
        answer.OnNextClick();
        Assert.Equal("That is how the thief got in.", answer.answerText.text);
        AssertNoErrors();
    }

    [Theory]
    [InlineData("continue", "NewModeGame", 102)]
    [InlineData("give up", "NewModeGame", 101)]
    [InlineData("back", "Chapters", 101)]
    public void ResultDialogButtonsLeadOn(string button, string scene, int level)
    {
        Load("Home");
        EnterModeChapter(0);
        NewModeResultDialog result;
        if (button == "continue")
        {
            // A win shows the continue button, which goes on to level 102.
            FrameLoop.Run(10f);
            TapWindow(1);
            FrameLoop.Run(2f);
            result = Live<NewModeResultDialog>();
            Assert.True(result.continueBtn.gameObject.activeSelf);
            result.OnContinueClicked();
        }
        else
        {
            result = FailMemoryLevel();
            Reg.isNewModePlayFirstFail = false; // as after a retry
            if (button == "give up")
            {
                result.OnGiveupBtnClicked();
            }
            else
            {
                result.OnBackBtnClicked();
            }
        }
        FrameLoop.Run(3f);

        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        Assert.Equal(level, LevelManager.Instance.CurrentHiddenLevel);
        // Every path leaves hidden chapter 2 as the current order.
        Assert.Equal(2, PlayerPrefs.GetInt("hide_chapter_current_order"));
        // The first-fail flag is true again after continuing or giving up, and stays false after
        // going back to Chapters.
        Assert.Equal(button != "back", Reg.isNewModePlayFirstFail);
    }

    [Fact]
    public void DressUpIsWonOnceAllFourPartsAreChanged()
    {
        // A dress-up layout (no level in newmode_levels.json has one): four parts, where each lands
        // and the faces the figure steps through. The stand-in grows a PictureFindArea on a blank
        // prefab that GameFindMode asks for one, so the area is set up here as GameFindMode would.
        NewModeChoiceArea prefab = Resources.Load<NewModeChoiceArea>("NewModeLevels/DressUp");
        // Four choice regions at the zero point and four blank targets are put on the prefab
        // before it is instantiated, so the copy carries them.
        prefab.choices = Scenes.Regions(prefab.transform, new Vector2[4]);
        prefab.targetsPos = SceneContent.Blanks<Transform>(prefab.transform, "target", 4);
        prefab.manFaces = new Sprite[4];
        prefab.womanFaces = new Sprite[4];
        Load("Home");
        NewModeChoiceArea area = Object.Instantiate(prefab);
        // One answer per choice region, set as answer set 0.
        area.SetAnswers(0, System.Array.ConvertAll(area.choices, c => new NewModePictureAnswer(c)));
        FrameLoop.Run(0.1f);

        // Three of the four parts are changed with no win; the legs button is off once its part
        // has been changed.
        area.ChangePants(null);
        area.ChangeClothes(null);
        area.ChangeFace(null);
        FrameLoop.Run(3f);
        Assert.Equal(0, wins);
        Assert.False(area.legsBtn.interactable);
        // The fourth change completes the outfit, and the win follows within 2 s.
        area.ChangeHair(null);
        FrameLoop.Run(2f);

        Assert.Equal(1, wins);
        AssertNoErrors();
    }
}

/*
 * Moves the game between scenes by name through TransitionHelper. Before a transition, it stores
 * in static fields the data the next scene needs: chapter order, the unlock flag, feed models, and
 * the hidden chapter and level. Photo-battle entries first load the level through a
 * LoadingPhotoGame and start the transition only when that load completes.
 */
using System;
using System.Collections.Generic;
using Utils;
using UnityEngine;

public class SceneNavigator
{
    public static int ChapterOrder { get; set; }

    public static bool ChapterUnlockedJustNow { get; private set; }

    private static LoadingPhotoGame loadingPhotoGame;

    //将所有的配置传到战斗中去, 为了解决从列表进入另外一张图的问题
    private static List<PhotoFeedModel> feedModels;

    public static PhotoFeedModel feedModel;

    //隐藏关卡用
    public static ChapterInfo ChapterInfo;
    public static LevelInfo LevelInfo;

    //回调
    private static System.Action firstCallback;
    private static System.Action secondCallback;

    public static void GoHome()
    {
        TransitionHelper.Instance.DoTransition("Home", true);
    }

    public static void GotoChallenge()
    {
        TransitionHelper.Instance.DoTransition("Challenge", true);
    }

    public static void GotoPhotoEditor()
    {
        TransitionHelper.Instance.DoTransition("PhotoEditor", true);
    }

    public static void GotoReview()
    {
        TransitionHelper.Instance.DoTransition("OnlineReview", true);
    }

    /// <summary>
    /// Uses the stored feed list; with no list, it goes to BattleMain instead of loading.
    /// </summary>
    public static void GotoPhotoBattle(MonoBehaviour mono, Action onCompleted = null, Action onError = null)
    {
        if (feedModels == null || feedModels.Count == 0)
        {
            GotoBattleMain();
            return;
        }
        // The transition is appended after the caller's handler, so the caller's completion code
        // runs first.
        onCompleted += () =>
        {
            TransitionHelper.Instance.DoTransition("PhotoBattle", true);
        };
        loadingPhotoGame = CustomUtil.Check(loadingPhotoGame);
        // Passed by ref, so the loader can replace the stored current feed model.
        loadingPhotoGame.LoadEnter(feedModels, ref feedModel, mono, onCompleted, onError);
    }

    /// <summary>
    /// Stores the list and the model, then loads by the model's LevelID, so feedModel must not be
    /// null.
    /// </summary>
    public static void GotoPhotoBattle(List<PhotoFeedModel> feedModels, PhotoFeedModel feedModel, MonoBehaviour mono, Action onCompleted = null, Action onError = null)
    {
        SceneNavigator.feedModels = feedModels;
        SceneNavigator.feedModel = feedModel;
        GotoPhotoBattle(feedModel.LevelID, mono, onCompleted, onError);
    }

    //从自己生成的关卡战斗而来
    public static void GotoPhotoBattle(string levelId, MonoBehaviour mono, Action onCompleted = null, Action onError = null)
    {
        loadingPhotoGame = CustomUtil.Check(loadingPhotoGame);
        onCompleted += () =>
        {
            TransitionHelper.Instance.DoTransition("PhotoBattle", true);
        };
        loadingPhotoGame.LoadEnter(levelId, mono, onCompleted, onError);
    }

    //从已经生成的链接进入，所以直接链接
    public static void GotoPhotoBattle()
    {
        TransitionHelper.Instance.DoTransition("PhotoBattle", true);
    }

    //从photo里面返回的进入的页面
    public static void GotoBattleMain()
    {
        TransitionHelper.Instance.DoTransition("BattleMain", true);
    }

    /// <summary>
    /// The flag is stored for the Chapters scene to read, and each call resets it.
    /// </summary>
    public static void GotoChapterList(bool newChapterUnlocked = false)
    {
        ChapterUnlockedJustNow = newChapterUnlocked;
        TransitionHelper.Instance.DoTransition("Chapters", true);
    }

    public static void GotoLevelList()
    {
        GotoLevelList(LevelManager.Instance.CurrentChapter);
    }

    public static void GotoLevelList(int chapterOrder)
    {
        ChapterOrder = chapterOrder;
        TransitionHelper.Instance.DoTransition("Levels", true);
    }

    public static bool GotoLevel(int chapter, int level)
    {
        // Opens the energy dialog and stops when hearts are used up, unless hearts are infinite.
        if (WalletManager.Instance.Hearts <= 0 && !WalletManager.Instance.IsHeartsInfinite())
        {
            DialogUtil.ShowDialog("EnergyDialog");
            return false;
        }

        var scene = "Game";
        LevelManager.Instance.SetCurrentLevel(chapter, level);

        // Level 1 uses the plain transition; every other level uses the level transition with
        // false.
        if (level == 1)
            TransitionHelper.Instance.DoTransition(scene, true);
        else
            TransitionHelper.Instance.DoTransitionForLevel(scene, false);

        return true;
    }

    //新模式
    public static bool GotoLevel(ChapterInfo chapterInfo, LevelInfo levelInfo)
    {
        // Stored statically for the HideGame scene to read after it loads.
        ChapterInfo = chapterInfo;
        LevelInfo = levelInfo;
        var scene = "HideGame";
        TransitionHelper.Instance.DoTransitionForLevel(scene, false);
        return true;
    }

    public static bool GotoHiddenLevel(int newModeId, bool isHideLevel = false)
    {
        // The selected hidden level is stored on LevelManager before the scene loads.
        LevelManager.Instance.CurrentHiddenLevel = newModeId;
        var scene = "NewModeGame";
        TransitionHelper.Instance.DoTransitionForLevel(scene, isHideLevel);
        return true;
    }

    public static void RetryScene()
    {
        // Reloads the active scene by its own name.
        TransitionHelper.Instance.DoTransition(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, true);
    }

    public static void GoChristmasHome()
    {
        TransitionHelper.Instance.DoTransition("ChristmasHome", true);
    }

    public static void GotoChristmasGame(GamePlayMode playMode)
    {
        // The play mode is stored before the transition so that the Christmas game scene can read
        // it.
        GameControllerParams.GamePlayMode = playMode;
        TransitionHelper.Instance.DoTransition("ChristmasGame", true);
    }

    public static void GotoChristmasLevel(int chapter, int level)
    {
        var scene = "ChristmasGame";
        ChristmasLevelManager.Instance.SetCurrentLevel(chapter, level);
        TransitionHelper.Instance.DoTransitionForLevel(scene, false);
    }
}

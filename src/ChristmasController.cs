/*
 * Runs a Christmas level scene. Start builds the level from ChristmasLevelManager when the shared
 * GameControllerParams mode is Normal, fits the camera boundaries to the level's BoxCollider,
 * subscribes to the static win and resume events, and marks the transition finished two seconds
 * after the page transition. Taps are routed by the static ClickedTag to a tree, person, water or
 * plain marker that is created once and reused. Pausing sets time scale to 0 until the resume
 * event restores it, and a win shows the clear or win dialog two seconds later.
 */
using BitBenderGames;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class GameControllerParams
{
    /// <summary>
    /// Static, so a mode chosen before this scene loads is still readable in Start and Win.
    /// </summary>
    public static GamePlayMode GamePlayMode { get; set; }
}

public class ChristmasController : BaseController
{
    /// <summary>
    /// Read by OnBgClicked; any value other than the three click tags, including the default
    /// "Untagged", gives the plain marker.
    /// </summary>
    public static string ClickedTag = "Untagged";
    public Camera camera;
    public GameObject gameContainer;
    public ChristmasBottomBar bottomBar;
    private ChristmasGameArea gameLevel;
    /// <summary>
    /// One reused marker per click kind, created on first use under gameContainer.
    /// </summary>
    private GameObject clickedItem;
    private GameObject clickedTreeItem;
    private GameObject clickedPersonItem;
    private GameObject clickedWaterItem;
    private ChristmasChapterInfo chapterInfo;
    private ChristmasLevelInfo levelInfo;
    private int chapter;
    private int level;

    ChristmasGameSession gameSession;

    /// <summary>
    /// Becomes true PageTransitionDuration plus two seconds after Start; until then the back key
    /// does nothing.
    /// </summary>
    private bool isTransitionFinish;

    // Use this for initialization
    void Awake()
    {
    }

    void Start()
    {
        if (!CPlayerPrefs.GetBool("is_quiet_music", false))
            SoundManager.PlayChristmasMusic();
        if (GameControllerParams.GamePlayMode == GamePlayMode.Normal)
        {
            GenNormalLevel();
        }

        // The nested schedule makes the delay PageTransitionDuration followed by two more seconds.
        Timer.Schedule(TransitionHelper.PageTransitionDuration, () =>
        {
            Timer.Schedule(2f, () =>
            {
                isTransitionFinish = true;
            }, this);
        }, this);

        GameEvents.GameWinEvent.AddListener(OnWin);
        GameEvents.GameResumeEvent.AddListener(OnResume);

        var setBoundary = camera.GetComponent<SetBoundaryFromCollider>();
        // Relies on gameLevel, which GenNormalLevel assigns.
        setBoundary.ResetCameraBoundaries(gameLevel.GetComponent<BoxCollider>());
    }

    /// <summary>
    /// Back opens the pause dialog only after the transition delay, and returns true either way.
    /// </summary>
    protected override bool HandleBackEvent()
    {
        if (isTransitionFinish)
        {
            OnPauseClicked();
        }
        return true;
    }

    /// <summary>
    /// Reads the current chapter and level from ChristmasLevelManager, creates a session from them
    /// and spawns the session's level picture under gameContainer; that spawned area also supplies
    /// the click marker prefabs.
    /// </summary>
    private void GenNormalLevel()
    {
        chapter = ChristmasLevelManager.Instance.CurrentChapter;
        chapterInfo = ChristmasLevelManager.Instance.GetCurrentChapter();
        level = ChristmasLevelManager.Instance.CurrentLevel;
        levelInfo = ChristmasLevelManager.Instance.GetLevelInfo(chapterInfo, level);
        gameSession = ChristmasLevelManager.Instance.CreateSession(chapterInfo, levelInfo);
        gameLevel = Instantiate(gameSession.RawLevel.PicturePrefab, gameContainer.transform);
        bottomBar.SetClues();
    }

    /// <summary>
    /// The events are reached through the GameEvents type, so listeners left attached would keep
    /// calling this destroyed controller.
    /// </summary>
    void OnDestroy()
    {
        GameEvents.GameWinEvent.RemoveListener(OnWin);
        GameEvents.GameResumeEvent.RemoveListener(OnResume);
    }

    /// <summary>
    /// HideChapterManager and ChristmasLevelManager record the win at once, while the dialog in Win
    /// follows two seconds later through Invoke by method name, so renaming Win breaks that call.
    /// </summary>
    public void OnWin()
    {
        HideChapterManager.Instance.Win();
        Invoke("Win", 2f);
        ChristmasLevelManager.Instance.Win();
    }

    public void Win()
    {
        SoundManager.WinSound();
        // With no hide level the clear dialog shows; otherwise the win dialog appears only in
        // Normal mode.
        if (HideChapterManager.Instance.GetHideLevel() == null)
        {
            ChristmasClearDialog.ShowDialog();
        }
        else
        {
            if (GameControllerParams.GamePlayMode == GamePlayMode.Normal)
            {
                DialogUtil.ShowDialogWithContext<ChristmasWinDialogContext>("ChristmasWinDialog", new ChristmasWinDialogContext(1, 1, true));
            }
        }
    }

    /// <summary>
    /// hit2D isn't read; the branch comes from ClickedTag. Each special marker returns early when
    /// shown; if its prefab is missing, the plain marker shows instead, after the special sound has
    /// already played.
    /// </summary>
    public void OnBgClicked(RaycastHit2D hit2D)
    {
        switch (ClickedTag)
        {
            case "ClickTree":
                if (ShowClickTree())
                {
                    return;
                }
                ShowClickNormal();
                break;
            case "ClickPerson":
                if (ShowClickPerson())
                {
                    return;
                }
                ShowClickNormal();
                break;
            case "ClickWater":
                if (ShowClickWater())
                {
                    return;
                }
                ShowClickNormal();
                break;
            default:
                ShowClickNormal();
                break;
        }
    }

    /// <summary>
    /// The marker is deactivated and reactivated at the tapped point so its enable-time behaviour
    /// starts again on every tap; the mouse position is turned into world space with z set to 0.
    /// </summary>
    private void ShowClickNormal()
    {
        SoundManager.ClickNormal();
        if (!clickedItem)
        {
            clickedItem = Instantiate(gameLevel.clickedPrefab, gameContainer.transform);
        }
        clickedItem.SetActive(false);
        var cs = camera.ScreenToWorldPoint(Input.mousePosition);
        clickedItem.transform.position = new Vector3(cs.x, cs.y, 0);
        clickedItem.SetActive(true);
    }

    /// <summary>
    /// Same reuse pattern as ShowClickNormal; returns false without showing anything when the level
    /// has no tree prefab.
    /// </summary>
    private bool ShowClickTree()
    {
        SoundManager.ClickTree();
        if (gameLevel.clickedTreePrefab)
        {
            if (!clickedTreeItem)
            {
                clickedTreeItem = Instantiate(gameLevel.clickedTreePrefab, gameContainer.transform);
            }
            clickedTreeItem.SetActive(false);
            var cs = camera.ScreenToWorldPoint(Input.mousePosition);
            clickedTreeItem.transform.position = new Vector3(cs.x, cs.y, 0);
            clickedTreeItem.SetActive(true);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same as ShowClickTree, with the person prefab and sound.
    /// </summary>
    private bool ShowClickPerson()
    {
        SoundManager.ClickPerson();
        if (gameLevel.clickedPersonPrefab)
        {
            if (!clickedPersonItem)
            {
                clickedPersonItem = Instantiate(gameLevel.clickedPersonPrefab, gameContainer.transform);
            }
            clickedPersonItem.SetActive(false);
            var cs = camera.ScreenToWorldPoint(Input.mousePosition);
            clickedPersonItem.transform.position = new Vector3(cs.x, cs.y, 0);
            clickedPersonItem.SetActive(true);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same as ShowClickTree, with the water prefab and sound.
    /// </summary>
    private bool ShowClickWater()
    {
        SoundManager.ClickWater();
        if (gameLevel.clickedWaterPrefab)
        {
            if (!clickedWaterItem)
            {
                clickedWaterItem = Instantiate(gameLevel.clickedWaterPrefab, gameContainer.transform);
            }
            clickedWaterItem.SetActive(false);
            var cs = camera.ScreenToWorldPoint(Input.mousePosition);
            clickedWaterItem.transform.position = new Vector3(cs.x, cs.y, 0);
            clickedWaterItem.SetActive(true);
            return true;
        }
        return false;
    }

    public void OnPauseClicked()
    {
        // Time stays frozen until OnResume, run by GameResumeEvent, sets the scale back to 1.
        Time.timeScale = 0;
        DialogUtil.ShowDialog("ChristmasPauseDialog");
    }

    public void OnResume()
    {
        Time.timeScale = 1;
    }
}

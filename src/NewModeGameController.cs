/*
 * Runs one level of the new mode. It loads the current hidden level, builds a session and
 * instantiates the game-mode prefab that matches the level's type, then reacts to global game
 * events. Wins, failures, wrong clicks and countdown ticks arrive through GameEvents listeners
 * that Start adds and OnDestroy removes. gameState guards the end of play: OnWin and OnFail set it
 * to GameOver once and block clicks on the mode, so a second win or fail does not open another
 * result dialog. Pausing sets Time.timeScale to 0 and resuming sets it back to 1.
 */
using DG.Tweening;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Inspector pairing of a level game type with the mode prefab that plays it. GenerateGameArea
/// takes the first pair whose type matches.
/// </summary>
[System.Serializable]
public class GameModePair
{
	public LevelGameType GameType;
	public GameBaseMode GamePrefab;
}

public class NewModeGameController : MonoBehaviour
{
	private const float TIME_DELAY_AFTER_COLLECT_CLUE = 2.8f;
	private const float TIME_WAIT_SHOW_HINT_BTN_ANIM = 10f;
	/// <summary>
	/// Start fills these two from ConfigController. OnWrongEvent divides one by the other to cap
	/// how many reduce-timer effects appear.
	/// </summary>
	private float TIME_TOTAL;
	private float TIME_DECREASE_ON_WRONG;

	public Canvas canvas;
	public RectTransform gameAreaTransform;
	public Text levelIdText;
	public HintButton hintButton;
	public RewardedVideoButton videoButton;
	public Text hintCoinText;
	public GameObject hintTipPrefab;
	public GameObject reduceTimerPrefab;
	private const float TIME_LEFT_TO_WARNING_SOUND = 5;
	public Image warningBg;
	private Sequence warningBySequence;
	private bool isSoundWarning = false;
	private bool isShowWarning;
	public GameModePair[] gameModePrefabs;
	//不同的内容以及实现逻辑的游戏模块
	private GameBaseMode gameMode;
	private NewModeGameSession gameSession;

	//游戏状态
	private GameState gameState;
	//错误次数
	private int wrongCount;
	private int watchHintAdCount;
	private bool isHintOnGoing;
	private NewModeChapterInfo chapterInfo;
	private NewModeLevelInfo levelInfo;
	private int chapter;
	private int level;
	private float collectClueTime;
	private bool isHintCoinConsumed;
	private bool shouldPlayHintVideoOnEnd;
	private bool timeOutHasShown;

	private float waitToShowHintBtnAnim = TIME_WAIT_SHOW_HINT_BTN_ANIM;

	private void Start()
	{
		TIME_TOTAL = ConfigController.GetLevelTime();
		TIME_DECREASE_ON_WRONG = ConfigController.GetPunishTime();

		if (!CPlayerPrefs.GetBool("is_quiet_music", false))
		{
			SoundManager.PlayLevelMusic();
		}

		// The state becomes Ready when the page transition ends. The back key opens the pause
		// dialog only two seconds after that, once isTransitionFinish is set.
		Timer.Schedule(TransitionHelper.PageTransitionDuration, () =>
		{
			Timer.Schedule(2f, () =>
			{
				isTransitionFinish = true;
			}, this);
			gameState = GameState.Ready;
		}, this);
		level = LevelManager.Instance.CurrentHiddenLevel;
		levelInfo = LevelManager.Instance.GetNewModeLevelInfo(level);
		// The session has to exist before GenerateGameArea runs, because it hands the session to
		// the new mode.
		gameSession = LevelManager.Instance.CreateNewModeSession(levelInfo);
		GenerateGameArea(levelInfo);

		// OnDestroy removes each listener added here. Keep both lists in step so that events never
		// reach a destroyed controller.
		GameEvents.GameWinEvent.AddListener(OnWin);
		GameEvents.GameStartEvent.AddListener(OnGameStart);
		GameEvents.GameFailEvent.AddListener(OnFail);
		GameEvents.GameResumeEvent.AddListener(OnResume);
		
		GameEvents.ClickMatchedEvent.AddListener(OnMatchedEvent);
		GameEvents.ClickWrongEvent.AddListener(OnWrongEvent);
		GameEvents.ClickMatchedPositionEvent.AddListener(OnMatchedPositionEvent);
		GameEvents.ReliveTimerDialogResume.AddListener(OnReliveTimerDialogResume);
		GameEvents.GameCountDownEvent.AddListener(UpdateCountDown);
	}

	private void GenerateGameArea(NewModeLevelInfo levelInfo)
	{
		//根据游戏关卡数据选择游戏模式
		var prefab = gameModePrefabs.First(x => x.GameType == levelInfo.GameType).GamePrefab;

		gameMode = GameObject.Instantiate(prefab, gameAreaTransform);
		gameMode.GameSession = gameSession;
	}

	private void OnDestroy()
	{
		GameEvents.GameWinEvent.RemoveListener(OnWin);
		GameEvents.GameStartEvent.RemoveListener(OnGameStart);
		GameEvents.GameFailEvent.RemoveListener(OnFail);
		GameEvents.GameResumeEvent.RemoveListener(OnResume);
		
		GameEvents.ClickMatchedEvent.RemoveListener(OnMatchedEvent);
		GameEvents.ClickWrongEvent.RemoveListener(OnWrongEvent);
		GameEvents.ClickMatchedPositionEvent.RemoveListener(OnMatchedPositionEvent);
		GameEvents.ReliveTimerDialogResume.RemoveListener(OnReliveTimerDialogResume);
		GameEvents.GameCountDownEvent.RemoveListener(UpdateCountDown);
    }
	

	private void OnMatchedEvent(int answerOrder)
	{
	}

	protected void OnMatchedPositionEvent(AnswerPosition answerPosition)
	{
		if (answerPosition == null)
			return;
	}

	private void OnWrongEvent()
	{
		SoundManager.WrongSound();

		// Example: with a 60-second level and a 5-second penalty, the first 12 wrong clicks
		// (counts 0 to 11) show the reduce-timer effect. Later ones only play the sound and
		// vibrate.
		if (wrongCount < TIME_TOTAL/TIME_DECREASE_ON_WRONG)
		{
			GameObject.Instantiate(reduceTimerPrefab, canvas.transform);
		}
		wrongCount++;
		Vibrate();
	}

	private void Vibrate()
	{
		Handheld.Vibrate();
	}
	#region button listener
	public void OnPauseClick()
	{
		bool isHideChapter = Singleton<HideChapterManager>.Instance.IsHideChapter();

		DialogUtil.ShowDialogWithContext<PauseDialogContext>("PauseDialog", new PauseDialogContext() { ConsumesHeartIfQuit = false, IsHideChapter = isHideChapter});
		OnPause();
	}

	private void LogHint(NewModeAnswerPosition answerPosition, bool isConsumedCoins)
	{
		if (answerPosition != null)
		{
			// Example: chapter 2, level 15 and answer order 3 paid with coins report "L002_015"
			// and "3_1".
			PlatformUtils.ReportEvent("hint_click", string.Format("L{0:000}_{1:000}", chapter, level), string.Format("{0}_{1}", answerPosition.Order.ToString(), isConsumedCoins ? "1" : "0"));
		}
	}
	#endregion
	public void OnPause()
	{
		gameState = GameState.Pause;
		// Time.deltaTime reads 0 while paused. OnResume sets the scale back to 1, but OnRelive
		// leaves it as it is.
		Time.timeScale = 0;
		gameMode.BlockClick(true);
	}

	public void OnResume()
	{
		gameState = GameState.Ready;
		Time.timeScale = 1;
		gameMode.BlockClick(false);
	}

	public void OnRelive()
	{
		gameState = GameState.Ready;
		gameMode.BlockClick(false);
    }

    public void PlayWarningAnimation(bool isLoop)
    {
        warningBg.gameObject.SetActive(true);
        warningBg.SetAlpha(0);
        warningBySequence = DOTween.Sequence();
        // One cycle fades to 0.65 alpha in 0.6 s, holds for 0.4 s, fades out in 0.6 s and holds
        // for 0.4 s, two seconds in all. Looping repeats it without end.
        warningBySequence
            .Append(warningBg.DOFade(0.65f, 0.6f).SetEase(Ease.OutCubic))
            .AppendInterval(0.4f)
            .Append(warningBg.DOFade(0f, 0.6f).SetEase(Ease.OutCubic))
            .AppendInterval(0.4f);
        if (isLoop)
            warningBySequence.SetLoops(-1);
    }

    public void StopWarningAnimation()
    {
        warningBg.gameObject.SetActive(false);
        warningBySequence.Kill();
        isShowWarning = false;
    }

    public void PlayWarningSound(int timeLeft)
    {
        if (timeLeft <= TIME_LEFT_TO_WARNING_SOUND && timeLeft >= 0 && !isSoundWarning)
        {
            SoundManager.CountDownSound();
        }
        // The flag flips on every call, so within the last five seconds the countdown sound plays
        // only on alternate calls.
        isSoundWarning = !isSoundWarning;
    }

    public void OnTimeout()
    {
        OnFail();

	}

	public void OnFail()
	{
        // This runs before the GameOver check, so a repeated failure still clears the warning.
        StopWarningAnimation();
		if (gameState != GameState.GameOver)
		{
			gameState = GameState.GameOver;
			gameMode.BlockClick(true);
			gameMode.HideHint();
            DialogUtil.ShowDialogWithContext<NewModeResultDialogContext>("NewModeResultDialog", new NewModeResultDialogContext( levelInfo, false, Reg.isNewModePlayFirstFail, false));
        }
	}

    public void OnReliveTimerDialogResume(bool isConsumeHeart)
    {
        if (!isConsumeHeart)
        {
            OnRelive();
        }
    }

    public void OnGameStart()
    {
        gameMode.StartGame();
    }

    public WinAnimPanel winAnimPrefab;
    public void StartPlayWinAnim()
    {
        WinAnimPanel winPanel = Instantiate(winAnimPrefab, canvas.transform);
        // The panel slides to y -20 in 0.2 s and stays for about 2.5 s. It then slides to -855 in
        // 0.4 s and is destroyed when that tween completes.
        winPanel.proivt.DOAnchorPosY(-20, 0.2f);

        Timer.Schedule(2.5f,()=> {
            winPanel.proivt.DOAnchorPosY(-855, 0.4f).OnComplete(()=>
            {
                Destroy(winPanel.gameObject);
            });
        },this);
    }

	public void OnWin()
	{
        if (gameState == GameState.GameOver)
            return;
        StopWarningAnimation();
		gameState = GameState.GameOver;
		gameMode.BlockClick(true);

        // Level id 71 skips the win panel, but the result flow below still runs.
        if (levelInfo.Id != 71)
        {
            StartPlayWinAnim();
        }

		float delay = 1.5f;

        bool isHideChapter = Singleton<HideChapterManager>.Instance.IsHideChapter();
        // The hidden-chapter manager is told of the win at once, before the 1.5-second delay.
        if (isHideChapter)
        {
            Singleton<HideChapterManager>.Instance.Win();
        }

		Timer.Schedule(delay, () =>
		{
            SoundManager.WinSound();
            //如果是隐藏关，获得chapter clear
            if (isHideChapter && Singleton<HideChapterManager>.Instance.GetHideLevel() == null)
            {
                // A hidden chapter with no further hidden level ends here. A poster chapter gets
                // the win dialog and any other type gets the chapter-clear dialog.
                if (!ShowCommonWinDialog())
                {
                    ChapterClearDialog.ShowDialog();
                }
            }
            else
            {
                DialogUtil.ShowDialogWithContext<NewModeResultDialogContext>("NewModeResultDialog", new NewModeResultDialogContext(levelInfo, true, Reg.isNewModePlayFirstFail, isHideChapter));
            }

        }, this);
	}

    private bool ShowCommonWinDialog()
    {
        HideChapterInfo info = Singleton<HideChapterManager>.Instance.GetHideChapter();
        // Only poster-type hidden chapters are handled here. For them the result is true whether
        // or not an ending plays.
        if (info != null && info.type == (int)HiddenLevelType.Poster)
        {
            bool isShowEnding = ShowEnding(() =>
            {
                level = Singleton<HideChapterManager>.Instance.GetHideChapterProgress() + 1;
                ChapterInfo chapterInfo = Singleton<HideChapterManager>.Instance.GetChapterInfo();
                WinDialogContext context = new WinDialogContext(info.id, level, null, false, true, null, chapterInfo, true);
                DialogUtil.ShowDialogWithContext<WinDialogContext>("WinDialog",  context);
            });
            // With no ending asset, the same win dialog opens at once instead of after the ending
            // finishes.
            if (!isShowEnding)
            {
                level = Singleton<HideChapterManager>.Instance.GetHideChapterProgress() + 1;
                ChapterInfo chapterInfo = Singleton<HideChapterManager>.Instance.GetChapterInfo();
                WinDialogContext context = new WinDialogContext(info.id, level, null, false, true, null, chapterInfo, true);
                DialogUtil.ShowDialogWithContext<WinDialogContext>("WinDialog", context);
            }
            return true;
        }
        return false;
    }

    protected bool ShowEnding(Action onComplete)
    {
        bool isShowing = false;
        // Ids are padded to three digits, so level 7 loads "Endings/End_007". A missing resource
        // returns false, and the caller then shows the dialog itself.
        UnityEngine.Object ending = Resources.Load(string.Format("Endings/End_{0:000}", levelInfo.Id));
        if (ending)
        {
            GameObject endingObj = Instantiate(ending, canvas.transform) as GameObject;
            // The ending prefab is expected to carry a Destroyable, whose completion callback runs
            // onComplete.
            var destroyable = endingObj.GetComponent<Destroyable>();
            destroyable.SetOnComplete(() =>
            {
                onComplete();
            });
            isShowing = true;
        }
        return isShowing;
    }

    private void ShowOpening()
    {
        // Only level 1 can show the opening. The level stays paused while the opening plays and
        // resumes from its callback.
        if (level == 1)
        {
            bool isShown = Opening.Show(canvas.transform, chapter, level, () =>
            {
                OnResume();
            });
            if (isShown)
            {
                OnPause();
            }
        }
    }

	private void UpdateCountDown(int leftTime)
    {
		// Starts the looping warning once, when five or fewer seconds remain. StopWarningAnimation
		// clears isShowWarning again.
		if (!isShowWarning && leftTime <= TIME_LEFT_TO_WARNING_SOUND)
        {
            PlayWarningAnimation(true);
			isShowWarning = true;
        }
        PlayWarningSound(leftTime);
    }

	private bool isTransitionFinish;

	private void SetPlayHintVideoOnEnd()
	{
		shouldPlayHintVideoOnEnd = true;
		//打开引导提示
		Instantiate(hintTipPrefab, canvas.transform);
	}

	protected void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnBackPressed();
        }
    }


    private void OnBackPressed()
    {
        if (Dialog.TryCloseDialog()) { return; }
        if (HandleBackEvent()) { return; }
    }

    protected bool HandleBackEvent()
    {
        // Before the transition finishes, the key is still reported as handled.
        if (isTransitionFinish)
        {
            OnPauseClick();
            return true;
        }
        return true;
    }
}

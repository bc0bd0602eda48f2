/*
 * Runs one picture-matching level. Start reads the current chapter and level, builds the session,
 * wires the bottom bar and subscribes to the game events, then leaves play frozen until an opening
 * or the start event resumes it. Tap outcomes arrive as events: matches drive guides,
 * clue-collection animations and hint scheduling, while wrong taps show a time penalty and wake
 * the hint button. Pause, resume, relive and fail share gameState, the bottom bar timer and the
 * area freeze flag, and hints run only in Ready. Winning or failing schedules dialogs and ads and
 * sends reports, and subclasses override session setup, opening and ending.
 */
using DG.Tweening;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
public class GameController : BaseController
{
    /// <summary>
    /// How long OnWin waits for a clue-collection animation: if the last clue was collected less
    /// than 2.8 seconds before the win, the win dialog is pushed back by the remainder.
    /// </summary>
    private const float TIME_DELAY_AFTER_COLLECT_CLUE = 2.8f;
    /// <summary>
    /// Seconds of idle play before the hint button animates, and also the first auto-hint delay; a
    /// match or a hint click restarts this countdown.
    /// </summary>
    private const float TIME_WAIT_SHOW_HINT_BTN_ANIM = 10;
    /// <summary>
    /// Loaded in Start from config; together with TIME_DECREASE_ON_WRONG it caps how many wrong
    /// taps show the penalty animation.
    /// </summary>
    private float TIME_TOTAL;
    private float TIME_DECREASE_ON_WRONG;

    public Canvas canvas;
    public GameArea gameArea;
    public BottomBar bottomBar;
    public HintButton hintButton;
    public Text hintCoinText;
    public GameObject hintTipPrefab;

    public GameObject reduceTimerPrefab;
    
    /// <summary>
    /// Static, so it outlives any one controller instance; it is created on the first mark and
    /// holds the chapter numbers whose synopsis has played.
    /// </summary>
    private static HashSet<int> synopsisPlayedChapter;

    protected GameSession gameSession;
    private GamePlayMode gameplayMode;
    private GameState gameState;
    private int wrongCount;
    private bool isRewarded;
    /// <summary>
    /// Set once a free or ad-backed hint is granted; while true, every further hint click in this
    /// level shows a hint at once with no other check.
    /// </summary>
    private bool immediateHint;
    private int watchHintAdCount;
    private bool isHintOnGoing;
    
    protected ChapterInfo chapterInfo;
    protected LevelInfo levelInfo;
    protected int chapter;
    protected int level;
    private int matchCount;
    private float collectClueTime;
    private bool isHintCoinConsumed; // 钻石消耗
    private bool shouldPlayHintVideoOnEnd; // 结束后是否播放提示广告
    private bool timeOutHasShown; // 超时对话框已经显示过
    private bool zoomOutOnCorrect; // 答对后缩小图片
    /// <summary>
    /// Handle of the single pending auto-hint wait, so rescheduling or destruction can stop it
    /// before another starts.
    /// </summary>
    private Coroutine autoHintCoroutine;
    protected bool isShowOpening;
    
    /// <summary>
    /// Counted down in LateUpdate; at zero or below the hint button animates.
    /// </summary>
    private float waitToShowHintBtnAnim = TIME_WAIT_SHOW_HINT_BTN_ANIM;
    
    //预加载
    private FloatVideoAd floatVideoAd;
    private InHouseAdLargeImg inHouseAdLargeImg;

    #region MonoBehaviour Lifecyles

    // Use this for initialization
    protected virtual void Start()
    {
        TIME_TOTAL = ConfigController.GetLevelTime();
        TIME_DECREASE_ON_WRONG = UserStrategy.GetPunishTime();
        
        // This sets Ready after the page transition, after the OnPause at the end of Start has set
        // Pause; only gameState changes here, so the area stays frozen and the bar paused until
        // OnResume.
        Timer.Schedule(TransitionHelper.PageTransitionDuration, delegate
        {
            gameState = GameState.Ready;
        }, this);

        // Chapter, level and their info must be set before SetGameSession, which reads them, and
        // SetupBottomBar, which reads the session it creates.
        chapter = LevelManager.Instance.CurrentChapter;
        chapterInfo = LevelManager.Instance.GetCurrentChapter();
        level = LevelManager.Instance.CurrentLevel;
        levelInfo = LevelManager.Instance.GetLevelInfo(chapterInfo, level);
        
        SetGameSession();
        
        SetupBottomBar();

        // Each handler added here is removed in OnDestroy with the same method reference.
        GameEvents.GameStartEvent.AddListener(OnGameStart);
        GameEvents.GameWinEvent.AddListener(OnWin);
        GameEvents.GameResumeEvent.AddListener(OnResume);
        GameEvents.ClickMatchedEvent.AddListener(OnMatchedEvent);
        GameEvents.ClickWrongEvent.AddListener(OnWrongEvent);
        GameEvents.ClickMatchedPositionEvent.AddListener(OnMatchedPositionEvent);
        GameEvents.ReliveTimerDialogResume.AddListener(OnReliveTimerDialogResume);
        GameEvents.GameAddTimeEvent.AddListener(OnAddTimeVideoRewarded);
        GameEvents.PlayHintVideoOnEndEvent.AddListener(SetPlayHintVideoOnEnd);

        PreLoadAds();

        ShowOpening();

        // The first-play guide appears on hidden chapter id 6 level 1 in the Christmas play-test
        // mode and on chapter 1 level 1 otherwise; OnMatchedEvent repeats the same test to advance
        // it.
        if (UserStrategy.IsChristmasPlayTestMode())
        {
            if (chapterInfo.HideChapterInfo?.id == 6 && level == 1)
            {
                gameArea.ShowGuide(1, null);
            }
        }
        else
        {
            if (chapter == 1 && level == 1)
            {
                gameArea.ShowGuide(1, null);
            }
        }

        UserStrategy.ShowNotificationGuide();

        UserStrategy.retryCountForAd++;
        
        hintCoinText.text = 300.ToString();

        //update current play level flag
        UserStrategy.RecordCurPlayLevel();

        // Starts the first 10-second auto-hint wait; ScheduleAutoHint does nothing outside
        // retention test mode or past chapter 2.
        ScheduleAutoHint(TIME_WAIT_SHOW_HINT_BTN_ANIM);

        // Play starts paused and frozen; OnGameStart or an opening's completion callback calls
        // OnResume.
        OnPause();
    }

    protected virtual void SetGameSession()
    {
        gameSession = LevelManager.Instance.CreateSession(chapterInfo, levelInfo);
        gameArea.SetGameSession(gameSession);

    }

    /// <summary>
    /// Music plays unless the quiet-music preference is set. While an opening is on screen the
    /// resume is left to the opening's own callback, so the level does not start underneath it.
    /// </summary>
    public void OnGameStart()
    {
        if (!CPlayerPrefs.GetBool("is_quiet_music", false))
        {
            SoundManager.PlayLevelMusic();
        }

        if (!isShowOpening)
        {
            OnResume();
        }
    }

    /// <summary>
    /// The hint ad is requested now if not loaded; the relive ad is requested only when the player
    /// has one heart or fewer, and then only after 60 seconds.
    /// </summary>
    private void PreLoadAds()
    {
        if (!AppRewardAd.Hint.IsLoaded())
        {
            AppRewardAd.Hint.LoadAd();
        }

        if (WalletManager.Instance.Hearts <= 1)
        {
            Timer.Schedule(60, delegate
            {
                // ad with heart
                if (!AppRewardAd.Relive.IsLoaded())
                {
                    AppRewardAd.Relive.LoadAd();
                }
            }, this);
        }
        
        PreLoadFloatVideoAds();
        PreLoadInHouseAdsInFinal();
    }

    private void LateUpdate()
    {
        TimingForHintButtonAnim();
    }

    /// <summary>
    /// Stops the pending auto-hint wait and removes exactly the handlers Start added.
    /// </summary>
    private void OnDestroy()
    {
        if (autoHintCoroutine != null)
        {
            StopCoroutine(autoHintCoroutine);
            autoHintCoroutine = null;
        }
        
        GameEvents.GameStartEvent.RemoveListener(OnGameStart);
        GameEvents.GameWinEvent.RemoveListener(OnWin);
        GameEvents.GameResumeEvent.RemoveListener(OnResume);
        GameEvents.ClickMatchedEvent.RemoveListener(OnMatchedEvent);
        GameEvents.ClickWrongEvent.RemoveListener(OnWrongEvent);
        GameEvents.ClickMatchedPositionEvent.RemoveListener(OnMatchedPositionEvent);
        GameEvents.ReliveTimerDialogResume.RemoveListener(OnReliveTimerDialogResume);
        GameEvents.GameAddTimeEvent.RemoveListener(OnAddTimeVideoRewarded);
        GameEvents.PlayHintVideoOnEndEvent.RemoveListener(SetPlayHintVideoOnEnd);
    }

    #endregion

    /// <summary>
    /// The back key is always reported handled: during an opening it is swallowed, otherwise it
    /// opens the pause dialog.
    /// </summary>
    protected override bool HandleBackEvent() 
    {
        if (isShowOpening)
        {
            return true;
        }
        OnPauseClick();
        return true;
    }

    #region game action callbacks

    /// <summary>
    /// answerOrder is 1-based, as the Answers[answerOrder - 1] lookup shows. A match stops the hint
    /// button animation, restarts its 10-second countdown and, if the last hint zoomed the picture,
    /// resets the zoom once.
    /// </summary>
    private void OnMatchedEvent(int answerOrder)
    {
        SoundManager.RightSound();
        hintButton.StopAnim();
        ResetTimingForHintButtonAnim();

        if (zoomOutOnCorrect)
        {
            zoomOutOnCorrect = false;
            gameArea.ResetPictureZoom();
        }

        matchCount++;

        int currentDisplayLevel = LevelManager.Instance.GetDisplayLevel();
        // On the first match only, the double-reward ad and interstitial slot 2 are requested
        // ahead of time when this display level may use them and they are not loaded yet.
        if (matchCount == 1 && GiftManager.Instance.IsShowRewardButton(currentDisplayLevel) && !AppRewardAd.Double.IsLoaded())
        {
            AppRewardAd.Double.LoadAd();
        }

        if (matchCount == 1 && UserStrategy.ShouldShowInterstialAd(currentDisplayLevel) && !AppInterstialAd.isAdLoaded(2))
        {
            AppInterstialAd.LoadAd(2);
        }

        if (UserStrategy.IsChristmasPlayTestMode())
        {
            if (chapterInfo.HideChapterInfo?.id == 6 && level == 1)
            {
                // The guide moves one step per match: after the first match order is 2, pointed at
                // the answer just matched.
                int order = matchCount + 1;
                gameArea.ShowGuide(order, gameSession.Answers[answerOrder - 1]);
            }
        }
        else
        {
            if (chapter == 1 && level == 1)
            {
                int order = matchCount + 1;
                gameArea.ShowGuide(order, gameSession.Answers[answerOrder - 1]);
            }
        }
		
		// Each match restarts the auto-hint wait from 10 seconds.
		ScheduleAutoHint(TIME_WAIT_SHOW_HINT_BTN_ANIM);
        
        FirebaseAnalyticsUtil.recordUserBehavior("Play_tap_ok_" + matchCount);
    }

    /// <summary>
    /// Finds the clue whose Order equals the matched position's Order and, 0.3 seconds later, flies
    /// it into the clue collection; when that finishes, the bottom bar marks a hit with its sprite
    /// and fireworks travel from the tap point to that item.
    /// </summary>
    protected void OnMatchedPositionEvent(AnswerPosition answerPosition)
    {
        if (answerPosition == null)
        {
            return;
        }

        Sprite clueSprite = null;
        foreach (Clue clue in levelInfo.Clues)
        {
            if (clue.Order == answerPosition.Order)
            {
                clueSprite = clue.GetSprite();
                // Recorded so OnWin can hold the win dialog until this animation has had 2.8
                // seconds.
                collectClueTime = Time.realtimeSinceStartup;
                Timer.Schedule(0.3f, () =>
                {
                    ClueCollection.Collect(canvas.transform, chapterInfo.StoryId, clueSprite, clue, () =>
                    {
                        DifferencesListItem bingo = bottomBar.Bingo(clueSprite);
                        ClueFireworksAnim.Show(answerPosition.Position, bingo.transform.position, null);
                    });
                }, this);

                // The clue-found hook fires only while playing a display level beyond the highest
                // passed one, so replays are not counted.
                if (LevelManager.Instance.GetDisplayLevel() > LevelManager.Instance.GetPassedDisplayLevel())
                {
                    UserStrategy.OnClueFound();
                }

                break;
            }
        }

        // When clueSprite is still null, the bottom bar is marked at once with a null sprite and
        // the fireworks start without the 0.3-second wait.
        if (clueSprite == null)
        {
            DifferencesListItem bingo = bottomBar.Bingo(clueSprite);
            ClueFireworksAnim.Show(answerPosition.Position, bingo.transform.position, null);
        }
    }

    private void OnWrongEvent()
    {                  
        // The penalty animation shows only while wrongCount is below TIME_TOTAL /
        // TIME_DECREASE_ON_WRONG: 120 / 10 gives 12, so the first 12 wrong taps show it. This is
        // float division, so a zero penalty with a positive total gives infinity and every wrong
        // tap shows it.
        if (wrongCount < TIME_TOTAL / TIME_DECREASE_ON_WRONG)
        {
            GameObject reduceTimerObj = GameObject.Instantiate(reduceTimerPrefab, canvas.transform);
            HintReduceTimerAnim script = reduceTimerObj.GetComponent<HintReduceTimerAnim>();
            script.Init(TIME_DECREASE_ON_WRONG);
        }

        SoundManager.WrongSound();
        bottomBar.Wrong();
        Vibrate();
        wrongCount++;
        if (wrongCount >= 1)
        {
            hintButton.PlayAnim();
        }

        // Analytics name the first nine wrong taps individually, Play_tap_error_1 to
        // Play_tap_error_9; later ones are not reported.
        if (wrongCount < 10)
        {
            FirebaseAnalyticsUtil.recordUserBehavior("Play_tap_error_" + wrongCount);
        }
    }

    private void Vibrate()
    {
        Handheld.Vibrate();
    }

    private void SetupBottomBar()
    {
        bottomBar.SetDifferencesCount(gameSession.Answers.Length);
        // OnTimeoutAction is how the bottom bar's timer ends the level, through OnTimeout and then
        // OnFail.
        bottomBar.OnTimeoutAction = OnTimeout;
    }

    public void OnPauseClick()
    {
        // Quitting from the pause dialog costs a heart only once the bottom bar reports 30 or more
        // elapsed.
        bool consumesHeartIfQuit = bottomBar.GetElapsedTime() >= 30;
        DialogUtil.ShowDialogWithContext<PauseDialogContext>("PauseDialog", new PauseDialogContext
        {
            ConsumesHeartIfQuit = consumesHeartIfQuit
        });
        OnPause();
        
        FirebaseAnalyticsUtil.recordUserBehavior("Play_pause");
    }

    public void OnPause()
    {
        gameState = GameState.Pause;
        bottomBar.Pause();
        gameArea.SetAreaFreeze(true);
    }

    public void OnResume()
    {
        gameState = GameState.Ready;
        bottomBar.Resume();
        gameArea.SetAreaFreeze(false);
    }

    /// <summary>
    /// Same as OnResume except that the bottom bar is Reset instead of resumed.
    /// </summary>
    public void OnRelive()
    {
        gameState = GameState.Ready;
        bottomBar.Reset();
        gameArea.SetAreaFreeze(false);
    }

    /// <summary>
    /// Paths in order: a hint already granted in this level is free; otherwise a stored free hint
    /// is consumed; otherwise a loaded hint ad is required, the hint shows now and the ad is
    /// deferred to the level's end through SetPlayHintVideoOnEnd. Sound and the animation reset run
    /// before the isHintOnGoing check, so a tap during a running hint still restarts the 10-second
    /// countdown.
    /// </summary>
    public void OnHintClick()
    {
        if (gameState != GameState.Ready)
        {
            return;
        }

		SoundManager.HintSound();
		hintButton.StopAnim();
		ResetTimingForHintButtonAnim();
		
        if (isHintOnGoing)
        {
            return;
        }

        if (immediateHint)
        {
            ShowHint(true);
            FirebaseAnalyticsUtil.recordUserBehavior("Play_hint_free");
            return;
        }

        int freeHintCount = UserStrategy.GetFreeHint();
        if (freeHintCount > 0)
        {
            immediateHint = true;
            UserStrategy.CosumeFreeHint();
            ShowHint(true);
            FirebaseAnalyticsUtil.recordUserBehavior("Play_hint_free");
            return;
        }
        
        // If the hint ad is not ready, a toast is shown and a reload is requested, and no hint is
        // given.
        if (!AppRewardAd.Hint.IsLoadedWhenShow())
        {
            PlatformUtils.ShowToast("Ads is not available, try again later.");
            AppRewardAd.Hint.LoadAd();
            FirebaseAnalyticsUtil.recordUserBehavior("Play_hint_adunfill");
            return;
        }

        immediateHint = true;
        ShowHint(true);
        SetPlayHintVideoOnEnd();
        FirebaseAnalyticsUtil.recordUserBehavior("Play_hint_adfill");
    }

    /// <summary>
    /// Auto hints run only in retention test mode and in chapters up to 2; any pending wait is
    /// stopped first, so at most one is queued.
    /// </summary>
    private void ScheduleAutoHint(float delay)
    {
        if (!UserStrategy.IsRetentionTestMode())
        {
            return;
        }

        if (chapter > 2)
        {
            return;
        }
        
        if (autoHintCoroutine != null)
        {
            StopCoroutine(autoHintCoroutine);
            autoHintCoroutine = null;
        }

        autoHintCoroutine = StartCoroutine(DelayShowAutoHint(delay));
    }

    /// <summary>
    /// After the wait the auto hint is tried, then the field is cleared before rescheduling so
    /// ScheduleAutoHint does not stop this running coroutine; later auto hints repeat every 16
    /// seconds.
    /// </summary>
    IEnumerator DelayShowAutoHint(float delay)
    {
        yield return new WaitForSeconds(delay);
        ShowAutoHint();
        autoHintCoroutine = null;
        ScheduleAutoHint(16);
    }

    /**
     * 点击获取钻石按钮 
    */
    public void OnGetCoinsClick()
    {
        // Needs the Ready state and a loaded hint ad; config then picks between opening the dialog
        // and playing the video directly.
        if (gameState != GameState.Ready)
        {
            return;
        }

        if (!AppRewardAd.Hint.IsLoadedWhenShow())
        {
            PlatformUtils.ShowToast("Ads is not available, try again later.");
            AppRewardAd.Hint.LoadAd();
            return;
        }

        if (ConfigController.ShouldShowGetCoinsDialog())
        {
            DialogUtil.ShowDialog("GetCoinsDialog");
        }
        else
        {
            GetCoinsDialog.WatchVideo();
        }
    }

    public void OnFeedbackClicked()
    {
        SoundManager.ClickSound();
        DialogUtil.ShowDialogWithContext<PreferDialogContext>("PreferDialog",
            new PreferDialogContext(levelInfo.Id.ToString()));
        OnPause();
        PlatformUtils.ReportEvent("game", "feedBack", "click");
    }

    #endregion

    public void OnTimeout()
    {
        OnFail();
    }

    public void OnFail()
    {
        // The GameOver guard makes any later failure call, such as a timeout after a relive-dialog
        // failure, do nothing.
        if (gameState == GameState.GameOver)
        {
            return;
        }

        gameState = GameState.GameOver;
        gameArea.SetAreaFreeze(true);
        gameArea.HideHint();
        bottomBar.OnFail();

        float delay = 2.3f;
        // The time-out dialog appears at most once per controller and only with 200 or more coins,
        // and it receives the deferred hint-ad flag itself. Otherwise the failure dialog opens and
        // any owed hint ad plays 1.8 seconds later (2.3 minus 0.5).
        if (!timeOutHasShown && WalletManager.Instance.Coins >= 200)
        {
            timeOutHasShown = true;
            DialogUtil.ShowDialogWithContext<TimeOutDialogContext>(
                "TimeOutDialog", new TimeOutDialogContext(chapter, false, chapterInfo) { PlayHintOnFail = shouldPlayHintVideoOnEnd });
        }
        else
        {
            float hintDelay = delay - 0.5f;
            if (shouldPlayHintVideoOnEnd)
            {
                Timer.Schedule(hintDelay, () =>
                {
                    AppRewardAd.Hint.ShowAd();
                    FirebaseAnalyticsUtil.recordUserBehavior("Finish_hint_ad_play");
                }, this);
            }
            DialogUtil.ShowDialogWithContext<FailureDialogContext>("FailureDialog", new FailureDialogContext
            {
                StoryId = chapterInfo.StoryId
            });
        }

        // log waste level
        string wastedInfo = string.Format("{0}@{1}", wrongCount, watchHintAdCount.ToString());
        int displayLevel = LevelManager.Instance.GetDisplayLevel();
        // Labels pad both numbers to three digits: display level 7 with level id 42 gives
        // L007_042.
        PlatformUtils.ReportRealTimeEvent("level_fail", string.Format("L{0:000}_{1:000}", displayLevel, levelInfo.Id), wastedInfo);
        // log diff left
        StringBuilder leftDifferences = new StringBuilder();
        // Lists the 1-based positions of unmatched answers joined by underscores; answers 2 and 5
        // left give 2_5.
        for (int i = 0; i < gameSession.Answers.Length; i++)
        {
            PictureAnswer answer = gameSession.Answers[i];
            if (!answer.Matched)
            {
                if (leftDifferences.Length > 0)
                {
                    leftDifferences.Append("_");
                }
                leftDifferences.Append(i + 1);
            }
        }
        PlatformUtils.ReportRealTimeEvent("diff_left", string.Format("L{0:000}_{1:000}", displayLevel, levelInfo.Id), leftDifferences.ToString());
    }

    /// <summary>
    /// Consuming a heart here ends in the failure dialog; otherwise play resumes through OnRelive
    /// with the bottom bar reset.
    /// </summary>
    public void OnReliveTimerDialogResume(bool isConsumeHeart)
    {
        if (isConsumeHeart)
        {
            DialogUtil.ShowDialogWithContext<FailureDialogContext>("FailureDialog", new FailureDialogContext
            {
                StoryId = chapterInfo.StoryId
            });
        }
        else
        {
            OnRelive();
        }
    }

    public void OnWin()
    {
        gameState = GameState.GameOver;
        gameArea.SetAreaFreeze(true);
        bottomBar.OnWin();
        gameArea.HideHint();

        float delay = 2.2f;

        // 提供一个延时，让线索收集动画不阻塞胜利对话框的弹出.
        float intervalAfterClueCollected = Time.realtimeSinceStartup - collectClueTime;
        // Example: a clue collected 1.0 second before the win gives 1.0 < 2.8, so delay becomes
        // 2.2 + 1.8 = 4.0 and the ad step fires at 3.5. With no clue collected, collectClueTime
        // stays 0, the interval is large and the delay stays 2.2.
        if (intervalAfterClueCollected < TIME_DELAY_AFTER_COLLECT_CLUE)
        {
            delay += TIME_DELAY_AFTER_COLLECT_CLUE - intervalAfterClueCollected;
        }
        
        // Half a second before the dialog, either the owed hint ad plays or the interstitial
        // decision runs; the display level for that decision is read now, before the Win call
        // below.
        float hintDelay = delay - 0.5f;
        if (shouldPlayHintVideoOnEnd)
        {
            Timer.Schedule(hintDelay, () =>
            {
                AppRewardAd.Hint.ShowAd();
                FirebaseAnalyticsUtil.recordUserBehavior("Finish_hint_ad_play");
            }, this);
        }
        else
        {
            int displayLevel = LevelManager.Instance.GetDisplayLevel();
            Timer.Schedule(hintDelay, () =>
            {
                ShowInterstitialAdOrHintAd(displayLevel);
            }, this);
        }
        
        // isChapterEnd holds when level equals the chapter's level count. isFirstPass is read
        // before the Win call below: true for a later chapter than the next unpassed one, or for
        // that next chapter with a level beyond PassedLevel.
        bool isChapterEnd = chapterInfo.LevelList.Length == level;
        bool isFirstPass = chapter > LevelManager.Instance.PassedChapter + 1 || (chapter == LevelManager.Instance.PassedChapter + 1 && level > LevelManager.Instance.PassedLevel);
        
        // At chapter end, the choices dialog, for chapter 3, takes the win context; otherwise an
        // ending plays first when a subclass provides one and the win dialog opens from its
        // completion, or at once if there is none.
        Timer.Schedule(delay, () =>
        {
            SoundManager.WinSound();

            WinDialogContext winDialogContext = new WinDialogContext(chapter, level, floatVideoAd, isFirstPass, isChapterEnd, inHouseAdLargeImg, chapterInfo, false);

            if (!isChapterEnd)
            {
                DialogUtil.ShowDialogWithContext<WinDialogContext>("WinDialog", winDialogContext);
            }
            else
            {
                if (!ShowChoices(winDialogContext))
                {
                    bool showEnding = ShowEnding(() =>
                    {
                        DialogUtil.ShowDialogWithContext<WinDialogContext>("WinDialog", winDialogContext);
                    });
                    if (!showEnding)
                    {
                        DialogUtil.ShowDialogWithContext<WinDialogContext>("WinDialog", winDialogContext);
                    }
                }
            }
        }, this);

        // Progress is recorded by the hidden-chapter manager while a hidden chapter is active,
        // otherwise by the level manager.
        if (Singleton<HideChapterManager>.Instance.IsHideChapter())
        {
            Singleton<HideChapterManager>.Instance.Win();
        }
        else
        {
            LevelManager.Instance.Win();
        }

        //游戏 level finish记录需要发送的数据
        int videoCount = watchHintAdCount;
        //old Levelfinish
        string finishVlaue = string.Format("{0}@{1}@{2}", wrongCount, videoCount.ToString(), bottomBar.GetElapsedTime());
        // One less than the display level read after the Win call; this number names the finished
        // level in every report below.
        Int32 finishedDisplayLevel = LevelManager.Instance.GetDisplayLevel() - 1;
        PlatformUtils.ReportRealTimeEvent("level_finish", string.Format("L{0:000}_{1:000}", finishedDisplayLevel, levelInfo.Id), finishVlaue);

        JSONObject jsonLevelF = new JSONObject();
        jsonLevelF.Add("wrong_count", wrongCount);
        jsonLevelF.Add("watch_video_count", videoCount);
        jsonLevelF.Add("total_time_used", bottomBar.GetElapsedTime());
        jsonLevelF.Add("retention_mode", PlatformUtils.GetRetentionTestMode());
        jsonLevelF.Add("christmas_play_mode", PlatformUtils.GetChristmasTestMode());
        jsonLevelF.Add("time_limited_mode", PlatformUtils.ShouldAddTimeLimited());
        jsonLevelF.Add("level_info", string.Format("L{0:000}_{1:000}", finishedDisplayLevel, levelInfo.Id));
        FirebaseAnalyticsUtil.SendEvent("level_finish", jsonLevelF.ToString());
        
       //Level finish 10、30 单独记录
        string ratioEvent = string.Empty;
        // Levels 10 and 30 also send the same payload under their own event names.
        if (finishedDisplayLevel == 10)
        {
            ratioEvent = "level_finish_10";
        }
        else if (finishedDisplayLevel == 30)
        {
            ratioEvent = "level_finish_30";
        }
        
        if (!string.IsNullOrEmpty(ratioEvent))
        {
            FirebaseAnalyticsUtil.SendEvent(ratioEvent, jsonLevelF.ToString());
        }
        
        //Adjust aggregation event 记录（20、35、50）
        int aggregateEvent = 0;
        // Levels 20, 35 and 50 map to aggregate ids 1001 to 1003; any other level leaves 0, which
        // is still passed on.
        switch (finishedDisplayLevel)
        {
            case 20:
                aggregateEvent = 1001;
                break;
            case 35:
                aggregateEvent = 1002;
                break;
            case 50:
                aggregateEvent = 1003;
                break;
            default:
                break;
        }

        PlatformUtils.LogAggregateEvent(aggregateEvent, null);
    }

    /// <summary>
    /// The base version shows no ending and returns false, so OnWin opens the win dialog directly;
    /// overrides return true only when they will call OnComplete later.
    /// </summary>
    protected virtual bool ShowEnding(Action OnComplete)
    {
        return false;
    }

    /// <summary>
    /// Chapter 3 ends with the suspect-selection dialog, which carries the win context; returning
    /// true tells OnWin not to open the win dialog itself.
    /// </summary>
    bool ShowChoices(WinDialogContext winDialogContext)
    {
        if (chapter == 3)
        {
            DialogUtil.ShowDialogWithContext<SuspectSelectionDialogContext>("SuspectSelectionDialog", new SuspectSelectionDialogContext
            {
                ChapterInfo = chapterInfo,
                WinDialogContext = winDialogContext });
            return true;
        }

        return false;
    }

    /// <summary>
    /// The interstitial shows only when this level offers no reward button, the strategy allows it
    /// and slot 2 is loaded; showing it records the time, resets the retry counter and requests the
    /// next one. Every tenth display level also resets the retry counter.
    /// </summary>
    private void ShowInterstitialAdOrHintAd(int displayLevel)
    {
        //非激励dou 展示时弹出
        if (!GiftManager.Instance.IsShowRewardButton(displayLevel) && UserStrategy.ShouldShowInterstialAd(displayLevel) && AppInterstialAd.IsAdLoadedWhenShow(2))
        {
            AppInterstialAd.ShowAd(2);
            
            CPlayerPrefs.RecordInterstialShowTime();
            
            // retry count计数重置
            UserStrategy.retryCountForAd = 0;
            
            AppInterstialAd.LoadAd(2);
            FirebaseAnalyticsUtil.recordUserBehavior("Finish_interstitial_ad_show");
        }

        if (displayLevel % 10 == 0)
        {
            UserStrategy.retryCountForAd = 0;
        }
    }

    /// <summary>
    /// Auto hints appear only in Ready and with 40 or less left on the bottom bar's timer.
    /// </summary>
    private void ShowAutoHint()
    {
        if (gameState != GameState.Ready)
        {
            return;
        }

        if (bottomBar.GetTimeLeft() > 40)
        {
            return;
        }
        
        gameArea.ShowAutoHint();
    }
    
    /// <summary>
    /// isHintOnGoing blocks further hint clicks until the floating hint animation finishes, or is
    /// cleared at once when no answer position comes back. zoomOutOnCorrect makes the next match
    /// reset the picture zoom. consumedCoins only reaches the log.
    /// </summary>
    private void ShowHint(bool consumedCoins)
    {
        isHintOnGoing = true;
        gameArea.HideHint();
        AnswerPosition hintAnswerPosition = gameArea.ShowHint();
        if (hintAnswerPosition != null)
        {
            zoomOutOnCorrect = true;

            FloatHint.Show(canvas, hintButton.transform.position, hintAnswerPosition, () =>
            {
                isHintOnGoing = false;
            });
        }
        else
        {
            isHintOnGoing = false;
        }
        LogHint(hintAnswerPosition, consumedCoins);

        ScheduleAutoHint(TIME_WAIT_SHOW_HINT_BTN_ANIM);
    }

    /// <summary>
    /// Only level 1 has an opening: chapter 3 uses story snippets, other chapters the opening
    /// sequence. The show call returns whether anything appeared; if so play is paused and the bar
    /// mask hidden, and the completion callback resumes and clears isShowOpening.
    /// </summary>
    protected virtual void ShowOpening()
    {
        if (level == 1)
        {
            if (chapter == 3)
            {
                isShowOpening = StorySnippets.Show(canvas.transform, chapter, level, false, delegate
                {
                    OnResume();
                    isShowOpening = false;
                });
            }
            else
            {
                isShowOpening = Opening.Show(canvas.transform, chapter, level, delegate
                {
                    OnResume();
                    isShowOpening = false;
                });
            }

            if (isShowOpening)
            {
                OnPause();
                bottomBar.HideMask();
            }
        }
    }
    
    private void ShowSynopsis()
    {
        if (level == 1 && chapter == 1)
        {
            UnityEngine.Object synopsis = Resources.Load(string.Format("Synopses/Synopsis_{0:000}", chapterInfo.synopses));
            if (!HasPlayedSynopsis() && synopsis)
            {
                var synopsisObj = Instantiate(synopsis, canvas.transform) as GameObject;
                MarkSynopsisPlayed();
                OnPause();
                bottomBar.HideMask();
                var destroyable = synopsisObj.GetComponent<Destroyable>();
                destroyable.SetOnComplete(delegate
                {
                    OnResume();
                });
            }
        }
    }
    
    private bool HasPlayedSynopsis()
    {
        return synopsisPlayedChapter != null && synopsisPlayedChapter.Contains(chapter);
    }

    private void MarkSynopsisPlayed()
    {
        if (synopsisPlayedChapter == null)
        {
            synopsisPlayedChapter = new HashSet<int>();
        }
        synopsisPlayedChapter.Add(chapter);
    }

    private void ShowCaseFile(float delay)
    {
        if (level == 1)
        {
            bottomBar.Pause();
            CaseInfoDialog.Show(chapter, true, delay, inHouseAdLargeImg);
        }
    }

    private void LogHint(AnswerPosition answerPosition, bool isConsumedCoins)
    {
        if (answerPosition != null)
        {
            PlatformUtils.ReportEvent("hint_click", string.Format("L{0:000}_{1:000}", chapter, level), string.Format("{0}_{1}", answerPosition.Order.ToString(), (isConsumedCoins ? "1" : "0")));
        }
    }

    #region Game Buttons and Anim
    
    /// <summary>
    /// Runs every LateUpdate: from the 10-second start, the button begins animating after 10
    /// seconds without a reset, and PlayAnim is then called every frame until
    /// ResetTimingForHintButtonAnim.
    /// </summary>
    void TimingForHintButtonAnim()
    {
        if (waitToShowHintBtnAnim > 0)
        {
            waitToShowHintBtnAnim -= Time.deltaTime;
        }
        else
        {
            hintButton.PlayAnim();
        }
    }
    
    void ResetTimingForHintButtonAnim()
    {
        waitToShowHintBtnAnim = TIME_WAIT_SHOW_HINT_BTN_ANIM;
    }
    
    #endregion
    
    /// <summary>
    /// A rewarded add-time plays the bar's time animation and resumes play.
    /// </summary>
    private void OnAddTimeVideoRewarded(float extraTime)
    {
        bottomBar.PlayAddTimeAnim(true, extraTime);
        OnResume();
    }

    /// <summary>
    /// Marks a hint ad as owed at the level's end, where OnWin or OnFail plays it, and shows a tip
    /// on the canvas.
    /// </summary>
    private void SetPlayHintVideoOnEnd()
    {
        shouldPlayHintVideoOnEnd = true;
        GameObject.Instantiate(hintTipPrefab, canvas.transform);
    }

    /// <summary>
    /// The float video ad object is made only when the interstitial is not planned or not loaded
    /// for this display level; otherwise floatVideoAd stays null and the win dialog context
    /// receives null.
    /// </summary>
    private void PreLoadFloatVideoAds()
    {
        int displayLevel = LevelManager.Instance.GetDisplayLevel();
        if (!UserStrategy.ShouldShowInterstialAd(displayLevel) || !AppInterstialAd.IsAdLoadedWhenShow(2))
        {
            GameObject floatVideoAdObject = FloatVideoAd.createObject(transform.gameObject);
            if (floatVideoAdObject)
            {
                floatVideoAd = floatVideoAdObject.GetComponent<FloatVideoAd>();
            }
        }
    }

    private void PreLoadInHouseAdsInFinal()
    {
        // The large in-house image is preloaded only when the strategy enables it; otherwise the
        // field stays null for the win dialog context.
        if (UserStrategy.IsShowInHouseAdInFinal())
        {
            inHouseAdLargeImg = new InHouseAdLargeImg();
            inHouseAdLargeImg.preload();
        }
    }
}

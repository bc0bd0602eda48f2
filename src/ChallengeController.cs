/*
 * Runs the endless challenge mode. Each round instantiates a fresh challenge level; one correct
 * tap scores a point and starts the next round, and a wrong tap or a timeout ends the run. The
 * static challengeType picks one of two configurations, whose timerAction and nextAction decide
 * how the timer and difficulty change after each point, and FinishAni swaps in the next level
 * behind a fading shadow. The best score is kept per mode, the end dialog's reward grants hearts
 * within a daily cap, and a single revive per run restarts the timer with a new level.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings for one challenge mode: starting time limit, difficulty scale and reward score, plus
/// the two actions run after each point.
/// </summary>
public class ChallengeConfig
{
    public float scale;
    public float time;
    public int rewardScore;
    public Action timerAction;
    public Action nextAction;

    /// <summary>
    /// Runs the timer step before the next-round step; either may be null, as Timing has no
    /// nextAction.
    /// </summary>
    public void InvokeAction()
    {
        if (timerAction != null) timerAction();
        if (nextAction != null) nextAction();
    }
}

public class ChallengeController : BaseController
{
    public const int RewardUpperLimit = 5;

    public Canvas canvas;
    public HintButton hintButton;
    public Text hintCoinText;
    public GameObject hintTipPrefab;
    public ChallengeTimer challengeTimer;
    public Text ScoreText;

    public Transform levelContainer;

    public Image shadow;

    /// <summary>
    /// Static, so the mode chosen before this scene loads is the one Start reads; Diminishing is
    /// the default.
    /// </summary>
    public static ChallengeType challengeType = ChallengeType.Diminishing;
    GameState gameState;
    int score = 0;
    int bestScore;
    bool isRewarded = false;
    bool immediateHint = false;
    private int watchHintAdCount = 0;
    private bool isHintOnGoing = false;

    ChallengeInitItems challengeInitItems;
    ChapterInfo chapterInfo;
    LevelInfo levelInfo;
  
    float difficultyScale = 1;
    ChallengeConfig config;

    int chapter;
    int level = 0;
    int matchCount;
    float collectClueTime;
    bool isHintCoinConsumed;
    bool shouldPlayHintVideoOnEnd;
    bool zoomOutOnCorrect;
    bool hasRevivedWithShare;

    Dictionary<ChallengeType, ChallengeConfig> challengeConfig;
    /// <summary>
    /// Built on first access; the actions capture this controller's fields, so the dictionary
    /// belongs to one instance.
    /// </summary>
    public Dictionary<ChallengeType, ChallengeConfig> ChallengeConfig
    {
        get
        {
            if (challengeConfig == null) LoadConfig();
            return challengeConfig;
        }
    }

    void LoadConfig()
    {
        challengeConfig = new Dictionary<ChallengeType, ChallengeConfig>
        {
            {
                ChallengeType.Diminishing, new ChallengeConfig
                {
                    time = 20,
                    scale = 1f,
                    rewardScore = 22,
                    timerAction = () =>
                    {
                        challengeTimer.Reset();
                    },
                    nextAction = () =>
                    {
                        // score is already incremented when this runs, so difficulty drops by 0.1
                        // at scores 3, 6, 9 and so on: from 1 to 0.9 after the third point and to
                        // 0.8 after the sixth. The next level follows one second later.
                        if (score % 3 == 0) difficultyScale -= 0.1f;
                        Timer.Schedule(1f, delegate()
                        {
                            FinishAni();
                        }, this);
                    }

                }
            },
            {
                ChallengeType.Timing, new ChallengeConfig
                {
                    time = 60,
                    scale = 0.3f,
                    rewardScore = 10,
                    timerAction = () =>
                    {
                        // Timing mode keeps one running clock: each point adds 2 seconds and hands
                        // FinishAni to the timer instead of scheduling it here.
                        challengeTimer.AddTime(2, FinishAni);
                    }
                }
            },
        };
    }
    
    // Use this for initialization
    void Start()
    {

        ReadSorce();
        // config must be set before LoadLevel, which sends config.time as the round's time limit.
        config = ChallengeConfig[challengeType];
        difficultyScale = config.scale;      
        LoadLevel(difficultyScale);

        if (!CPlayerPrefs.GetBool("is_quiet_music", false))
        {
            SoundManager.PlayLevelMusic();
        }
        Timer.Schedule(TransitionHelper.PageTransitionDuration, () =>
        {
            gameState = GameState.Ready;
        }, this);
        chapter = LevelManager.Instance.CurrentChapter;
        chapterInfo = LevelManager.Instance.GetCurrentChapter();
        level = LevelManager.Instance.CurrentLevel;
        levelInfo = LevelManager.Instance.GetLevelInfo(chapterInfo, level);

        GameEvents.GameResumeEvent.AddListener(OnResume);
        GameEvents.ClickMatchedEvent.AddListener(OnMatchedEvent);
        GameEvents.ClickWrongEvent.AddListener(OnWrongEvent);
        GameEvents.ChallengeTimeOutEvent.AddListener(OnTimeOut);
        GameEvents.ChallengeTimeLeftEvent.AddListener(OnTimeLeft);
        GameEvents.ChallengeReviveEvent.AddListener(OnRevive);
        GameEvents.GameAddTimeEvent.AddListener(OnAddTime);

        PreLoadAds();

        UserStrategy.retryCountForAd++;
        hintCoinText.text = UnlockHintDialog.HintCost.ToString();
        ScoreText.text = string.Format("SCORE: " + score);
    }

    void LoadLevel(float scale)
    {
        // On later rounds the previous level's pooled items are returned and its object destroyed
        // before the next one is created.
        if (null != challengeInitItems)
        {
            Singleton<ChallengeAssetManager>.Instance.UnSpawnItems();
            Destroy(challengeInitItems.gameObject);
        }
        challengeInitItems = Resources.Load<ChallengeInitItems>("Challenge/Challenge");
        challengeInitItems = Instantiate(challengeInitItems, levelContainer);
        isHintOnGoing = false;
        challengeInitItems.SetDifficulty(difficultyScale);
        if (challengeInitItems.option_answer)
        {
            // The title uses the last underscore-separated part of the answer object's name, so an
            // object named red_cup shows Find The cup.
            var names = challengeInitItems.option_answer.name.Split('_');
            challengeTimer.SetTitle(string.Format("Find The {0}", names[names.Length - 1]));
        }
        GameEvents.ChallengeTimeLimitEvent.Invoke(config.time);
    }

    private void PreLoadAds()
    {
    }

    void OnDestroy()
    {
        Singleton<ChallengeAssetManager>.Instance.Clear();
        GameEvents.GameResumeEvent.RemoveListener(OnResume);
        GameEvents.ClickMatchedEvent.RemoveListener(OnMatchedEvent);
        GameEvents.ClickWrongEvent.RemoveListener(OnWrongEvent);
        GameEvents.ChallengeTimeOutEvent.RemoveListener(OnTimeOut);
        GameEvents.ChallengeTimeLeftEvent.RemoveListener(OnTimeLeft);
        GameEvents.ChallengeReviveEvent.RemoveListener(OnRevive);        
        GameEvents.GameAddTimeEvent.RemoveListener(OnAddTime);
    }
    protected override bool HandleBackEvent()
    {
        OnPauseClick();
        return true;
    }
    void OnMatchedEvent(int order)
    {
        SoundManager.RightSound();
        // The timer stays paused through the transition; FinishAni resumes it once the next level
        // is loaded.
        challengeTimer.Pause();

        score ++;
        SaveSorce();

        ScoreText.text = string.Format("SCORE: " + score);

        LoadNextLevel();
    }


    void LoadNextLevel()
    {
        config.InvokeAction();
    }

    void FinishAni()
    {
        // The shadow fades in over 0.25 seconds and blocks raycasts while the level is swapped and
        // the timer resumed. It then fades out over another 0.25 seconds before taps pass through
        // again.
        float duration = 0.25f;
        Sequence seq = DOTween.Sequence();

        seq.Append(shadow.DOFade(0.9f, duration)).AppendCallback(() =>
        {
            shadow.raycastTarget = true;
            LoadLevel(difficultyScale);
            challengeTimer.Resume();
        }).Append(shadow.DOFade(0f, duration)).OnComplete(() =>
        {
            shadow.raycastTarget = false;
        });
    }
    /// <summary>
    /// Any wrong tap ends the run at once; this mode has no time penalty.
    /// </summary>
    void OnWrongEvent()
    {
        SoundManager.WrongSound();

        Vibrate();

        OnFail();
    }

    private void Vibrate()
    {
        Handheld.Vibrate();
    }
    public void OnPauseClick()
    {
        bool consumeHeart = false;
        DialogUtil.ShowDialogWithContext<PauseDialogContext>("ChallengePauseDialog", new PauseDialogContext()
        {
            ConsumesHeartIfQuit = consumeHeart
        });

        OnPause();
    }
    public void OnPause()
    {
        gameState = GameState.Pause;
        challengeTimer.Pause();
    }

    public void OnResume()
    {
        gameState = GameState.Ready;
        challengeTimer.Resume();
    }

    /// <summary>
    /// Adding time returns the game to Ready, and FinishAni is passed so a new level follows.
    /// </summary>
    void OnAddTime(float extraTime)
    {
        gameState = GameState.Ready;
        challengeTimer.AddTime(extraTime, FinishAni);
    }

    public void OnRelive()
    {
        gameState = GameState.Ready;
        challengeTimer.Reset();
    }

    public void OnHintClick()
    {
        if (gameState != GameState.Ready)
        {
            return;
        }

        SoundManager.HintSound();

        hintButton.StopAnim();
        if (isHintOnGoing)
        {
            return;
        }

        // The coin cost is paid once per run and later hints are free, but each round still allows
        // only one, because isHintOnGoing is cleared only by LoadLevel.
        if (isHintCoinConsumed)
        {
            ShowHint(false);
            return;
        }
        DialogUtil.ShowDialogWithContext<UnlockHintDialogContext>("UnlockHintDialog", new UnlockHintDialogContext()
        {
            OnHintUnlocked = () =>
            {
                isHintCoinConsumed = true;
                ShowHint(true);
            },
        });
    }

    public void OnGetCoinsClick()
    {
        if (gameState != GameState.Ready)
        {
            return;
        }

        // Without a loaded ad, the click only shows a toast and starts a new load.
        if (!AppRewardAd.Hint.IsLoadedWhenShow())
        {
            PlatformUtils.ShowToast("Ads is not available, try again later.");
            AppRewardAd.Hint.LoadAd();
            return;
        }

		if (ConfigController.ShouldShowGetCoinsDialog())
		{
            DialogUtil.ShowDialog("GetCoinsDialog");
            return;
		}

        GetCoinsDialog.WatchVideo();
    }

    public void OnTimeOut()
    {
        OnFail();
    }

    public void OnTimeLeft(float timeLeftEvent) 
    { 
    }

    public void OnFail()
    {

        // Timeout and a wrong tap both call this; the GameOver check shows the end dialog only
        // once, until a relive sets the state back to Ready.
        if (gameState != GameState.GameOver)
        {
            gameState = GameState.GameOver;
            challengeTimer.Pause();

            ChallengeScore challengeScore = new ChallengeScore() { Score = score, BestScore = bestScore, RewardScore = config.rewardScore };
            // CanRevive reflects whether the run's single revive is still unused.
            DialogUtil.ShowDialogWithContext<ChallengeTimeOutDialogContext>("ChallengeTimeOutDialog", new ChallengeTimeOutDialogContext(chapter)
            {
                PlayHintOnFail = shouldPlayHintVideoOnEnd,
                ChallengeScore = challengeScore,
                RewardCallBack = RewardCallBack,
                CanRevive = !hasRevivedWithShare,
            });
        }
    }

    public void OnWin()
    {
        return;
    }

    public void OnReliveTimerDialogResume(bool isConsumeHeart)
    {
        // A heart-consuming resume shows the failure dialog for the chapter's story; otherwise
        // play resumes with a reset timer.
        if (isConsumeHeart)
        {
            DialogUtil.ShowDialogWithContext<FailureDialogContext>("FailureDialog", new FailureDialogContext()
            {
                StoryId = chapterInfo.StoryId
            });
        }
        else
        {
            OnRelive();
        }
    }

    void ShowHint(bool consumedCoins) {
        isHintOnGoing = true;
        // The hint marker is spawned as a child of the current level's answer transform.
        Instantiate(hintTipPrefab, challengeInitItems.answer);
    }
    private void LogHint(AnswerPosition answerPosition, bool isConsumedCoins)
    {
        if (answerPosition != null)
        {
            // Chapter 2 and level 15 give the label L002_015; the value joins the answer order
            // with 1 when coins were spent, else 0.
            PlatformUtils.ReportEvent("hint_click", string.Format("L{0:000}_{1:000}", chapter, level), string.Format("{0}_{1}", answerPosition.Order.ToString(), isConsumedCoins ? "1" : "0"));
        }
    }

    void ReadSorce()
    {
        switch (challengeType)
        {
            case ChallengeType.Diminishing:
                bestScore = CPlayerPrefs.GetInt("challenge_Diminishin_score", 0);
                break;

            case ChallengeType.Timing:
                bestScore = CPlayerPrefs.GetInt("challenge_timing_score", 0);
                break;
        }
    }

    void SaveSorce()
    {
        // The stored best is written only when this run beats it, under a separate key for each
        // mode.
        if (score > bestScore)
        {
            bestScore = score;
            switch (challengeType)
            {
                case ChallengeType.Diminishing:
                    CPlayerPrefs.SetInt("challenge_Diminishin_score", bestScore);
                    break;

                case ChallengeType.Timing:
                    CPlayerPrefs.SetInt("challenge_timing_score", bestScore);
                    break;
            }
        }
    }

    void RewardCallBack(Vector3 targetPos)
    {
        // Grants one heart per call, up to RewardUpperLimit a day. With no stored time, the heart
        // is given and the count set to 1. If the stored time is from an earlier day, the count
        // restarts at 0 before the grant. On the same day, a count of 5 or more returns without a
        // heart.
        string lastRewardTime = CPlayerPrefs.GetString("challenge_reward_time");
        int challengeRewarded = 0;
        if (!string.IsNullOrEmpty(lastRewardTime))
        {
            challengeRewarded = CPlayerPrefs.GetInt("challenge_reward_count", 0);
            if (DateTime.Parse(lastRewardTime).Date < DateTime.Now.Date)
            {
                challengeRewarded = 0;
                CPlayerPrefs.SetInt("challenge_reward_count", 0);
            }
            else if (challengeRewarded >= RewardUpperLimit)
            {
                return;
            }
        }

        AddHeartsAnimation.AddHearts(1, targetPos, true);
        CPlayerPrefs.SetInt("challenge_reward_count", challengeRewarded += 1);
        // The time is written in the current culture's general format, the same culture
        // DateTime.Parse uses when reading it back.
        CPlayerPrefs.SetString("challenge_reward_time", DateTime.Now.ToString(string.Empty));
    }

    public void OnRevive()
    {
        // Only the first revive of a run is honoured; both modes reset the timer and load a fresh
        // level through FinishAni.
        if (!hasRevivedWithShare)
        {
            hasRevivedWithShare = true;

            if (challengeType == ChallengeType.Diminishing)
            {
                OnRelive();
                FinishAni();
            }
            else if (challengeType == ChallengeType.Timing)
            {
                OnRelive();
                FinishAni();
            }
        }
    }
}

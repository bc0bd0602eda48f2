/*
 * Runs the shared play loop for a photo-matching level. Start reads the level time and the
 * wrong-tap penalty, wires the bottom bar's timeout, subscribes to the static game events and
 * marks the game Ready once the page transition ends. Each tap arrives as an event: a match plays
 * a sound and may undo a hint zoom, a wrong tap costs time and shows a penalty popup, and a win or
 * timeout freezes the area and moves to GameOver. gameState gates hint clicks, while pause, resume
 * and relive keep the bottom bar timer and the area freeze in step.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BaseGameController : BaseController
{
    const float TIME_WAIT_SHOW_HINT_BTN_ANIM = 10;

    [SerializeField]
    protected GameArea baseGameArea;
    [SerializeField]
    protected PhotoGameArea gameArea;
    [SerializeField]
    protected BottomBar bottomBar;
    [SerializeField]
    protected HintButton hintButton;
    [SerializeField]
    protected Text titleText;

    [SerializeField]
    protected Canvas canvas;
    [SerializeField]
    private GameObject reduceTimerPrefab;
    [SerializeField]
    private GameObject hintTipPrefab;
    float waitToShowHintBtnAnim = TIME_WAIT_SHOW_HINT_BTN_ANIM;
    protected int wrongCount = 0;
    protected float TIME_TOTAL;

    protected float TIME_DECREASE_ON_WRONG;

    protected GameState gameState;
    protected bool zoomOutOnCorrect;
    private bool isRewarded = false;
    /// <summary>
    /// Once true, later hint clicks in this level show a hint at once without spending a free hint
    /// or asking for an ad.
    /// </summary>
    private bool immediateHint = false;
    private int watchHintAdCount = 0;
    /// <summary>
    /// True while a hint's flight animation runs and cleared by the FloatHint callback in ShowHint;
    /// meanwhile hint clicks only play a click sound.
    /// </summary>
    private bool isHintOnGoing = false;
    protected bool shouldPlayHintVideoOnEnd = false;
    private int correctCount = 0;

    // Use this for initialization
    protected virtual void Start()
    {
        TIME_TOTAL = ConfigController.GetLevelTime();
        TIME_DECREASE_ON_WRONG = UserStrategy.GetPunishTime();

        SetupBottomBar();

        RegisteredEvents();
        // OnHintClick only acts once gameState is Ready, which is set here after the transition
        // duration.
        Timer.Schedule(TransitionHelper.PageTransitionDuration, () =>
        {
            gameState = GameState.Ready;
        }, this);

        PreLoadAds();
    }

    protected virtual void OnDestroy()
    {
        CancellationEvents();
    }

    /// <summary>
    /// The GameEvents members are static, so every listener added here must be removed in
    /// CancellationEvents with the same method reference, and an override should pair its additions
    /// with removals there.
    /// </summary>
    protected virtual void RegisteredEvents()
    {
        GameEvents.GameWinEvent.AddListener(OnWin);
        GameEvents.GameResumeEvent.AddListener(OnResume);
        GameEvents.ClickWrongEvent.AddListener(OnWrongEvent);
        GameEvents.ClickMatchedEvent.AddListener(OnMatchedEvent);
        GameEvents.ClickMatchedPositionEvent.AddListener(OnMatchedPositionEvent);
    }

    protected virtual void CancellationEvents()
    {
        GameEvents.GameWinEvent.RemoveListener(OnWin);
        GameEvents.GameResumeEvent.RemoveListener(OnResume);
        GameEvents.ClickWrongEvent.RemoveListener(OnWrongEvent);
        GameEvents.ClickMatchedEvent.RemoveListener(OnMatchedEvent);
        GameEvents.ClickMatchedPositionEvent.RemoveListener(OnMatchedPositionEvent);
    }

    protected override bool HandleBackEvent()
    {
        OnPauseClick();
        return true;
    }

    private void PreLoadAds()
    {
        if (!AppRewardAd.OnlineHint.IsLoaded())
        {
            AppRewardAd.OnlineHint.LoadAd();
        }
    }

    protected virtual void SetupBottomBar()
    {
        bottomBar.OnTimeoutAction = () =>
        {
            OnTimeout();
        };
    }

    protected virtual void OnMatchedEvent(int answerOrder)
    {
        // PlayCorrectSound gets the match count before the increment, so the first match passes 0.
        PlayCorrectSound(this.correctCount);
        correctCount++;
        // A hint zooms the picture; the first match after it resets the zoom and clears the flag,
        // so later matches leave the zoom alone.
        if (zoomOutOnCorrect)
        {
            zoomOutOnCorrect = false;
            gameArea.ResetPictureZoom();
        }
    }

    #region game control
    protected virtual void PlayCorrectSound(int order)
    {
        SoundManager.RightSound();
    }

    protected void Vibrate()
    {
        Handheld.Vibrate();
    }

    /// <summary>
    /// Hints are paid for once per level. If immediateHint is already set, the hint shows at once;
    /// otherwise a free hint is spent if any remain, or else a loaded rewarded ad is required, and
    /// either path sets immediateHint. Each accepted click also stops the button animation and
    /// restarts its idle countdown.
    /// </summary>
    public void OnHintClick()
    {
        if (gameState != GameState.Ready)
        {
            return;
        }
        hintButton.StopAnim();
        ResetTimingForHintButtonAnim();
        if (isHintOnGoing)
        {
            SoundManager.ClickSound();
            return;
        }

        if (immediateHint)
        {
            ShowHint(true);
            return;
        }
        else
        {
            int freeHintCount = UserStrategy.GetFreeHint();
            if (freeHintCount > 0)
            {
                immediateHint = true;
                UserStrategy.CosumeFreeHint();
                ShowHint(true);
                return;
            }
            else
            {
                // With no ad ready, the click only shows a toast and starts another load, so the
                // player can try again.
                if (!AppRewardAd.OnlineHint.IsLoadedWhenShow())
                {
                    SoundManager.ClickSound();
                    PlatformUtils.ShowToast("Ads is not available, try again later.");
                    AppRewardAd.OnlineHint.LoadAd();
                    return;
                }
                immediateHint = true;
                ShowHint(true);
                // The hint is given before any ad plays; this only marks the video as owed at the
                // end and shows the tip prefab.
                SetPlayHintVideoOnEnd();
            }
        }
    }
    protected virtual void OnPauseClick()
    {
        DialogUtil.ShowDialogWithContext<PauseDialogContext>("PauseDialog", new PauseDialogContext()
        {
            ConsumesHeartIfQuit = false
        });

        OnPause();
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

    public void OnRelive()
    {
        gameState = GameState.Ready;
        bottomBar.Reset();
        gameArea.SetAreaFreeze(false);
    }

    public void OnTimeout()
    {
        OnFail();
    }

    protected virtual void OnWin()
    {
        // Win and timeout can both arrive; the GameOver check lets only the first one freeze the
        // area and update the bottom bar.
        if (gameState != GameState.GameOver)
        {
            gameState = GameState.GameOver;
            gameArea.SetAreaFreeze(true);
            bottomBar.OnWin();
            gameArea.HideHint();
        }
    }

    protected virtual void OnFail()
    {
        if (gameState != GameState.GameOver)
        {
            gameState = GameState.GameOver;
            gameArea.SetAreaFreeze(true);
            gameArea.HideHint();
            bottomBar.OnFail();
            OnFailLogic();
        }
    }

    protected virtual void OnFailLogic()
    {
        return;
    }

    protected virtual void OnWrongEvent()
    {
        // Shows the penalty popup only while the penalties so far fit within the level time. For
        // example, a 60 second level with a 5 second penalty gives 12, so the first 12 wrong taps
        // show it and later ones only sound, flash the bar and vibrate. A zero penalty makes the
        // float quotient infinite, so the popup always shows.
        if (wrongCount < TIME_TOTAL / TIME_DECREASE_ON_WRONG)
        {
            CreateReduceTimePrefab();
        }
        wrongCount++;
        SoundManager.WrongSound();
        bottomBar.Wrong();
        Vibrate();
    }

    protected virtual HintReduceTimerAnim CreateReduceTimePrefab()
    {
        GameObject reduceTimerObj = GameObject.Instantiate(reduceTimerPrefab, canvas.transform);
        HintReduceTimerAnim anim = reduceTimerObj.GetComponent<HintReduceTimerAnim>();
        anim.Init(TIME_DECREASE_ON_WRONG);

        return anim;
    }

    void ShowHint(bool consumedCoins) {
        PlayHintSound();
        isHintOnGoing = true;
        gameArea.HideHint();
        AnswerPosition answerPos = gameArea.ShowHint();    // get the answer position of any option of the correct answers.
        // When the area finds no answer to point at, the hint ends at once so the button is not
        // left locked.
        if (answerPos != null)
        {
            zoomOutOnCorrect = true;
            FloatHint.Show(this.canvas, hintButton.transform.position, answerPos, () =>
            {
                isHintOnGoing = false;
            }, hintButton.hintImage.sprite);
        }
        else
        {
            isHintOnGoing = false;
        }

    }

    protected virtual void PlayHintSound()
    {
        SoundManager.HintSound();
    }

    private void SetPlayHintVideoOnEnd()
    {
        shouldPlayHintVideoOnEnd = true;
        GameObject.Instantiate(hintTipPrefab, canvas.transform);
    }

    void LateUpdate()
    {
        TimingForHintButtonAnim();
    }

    void TimingForHintButtonAnim()
    {
        // Runs from LateUpdate every frame. The countdown falls by the frame time, and once it
        // reaches zero PlayAnim is called on every frame until OnHintClick restores the full wait.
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

    protected virtual void OnMatchedPositionEvent(AnswerPosition answerPosition)
    {

    }
}

/*
 * Runs the level countdown and the bottom HUD: each unpaused frame Update lowers timeLeft and
 * UpdateTimer redraws the fill, the digital readout and both clock hands. As time runs low it
 * steps through the warning states, plays a countdown sound and offers a more-time button backed
 * by a reward ad. It also holds a row of found-difference slots that scrolls as finds accrue.
 * Awake loads the limits through initConfig, Start caches UI values and subscribes to events that
 * OnDestroy removes, and SetDifferencesCount must run before Bingo because it builds the slot
 * array.
 */
using System;
using static Reg;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Utils;


public class BottomBar : MonoBehaviour
{
    /// <summary>
    /// Full level time in seconds; timeLeft / TIME_TOTAL gives the fraction that drives the fill
    /// amount and the minute hand.
    /// </summary>
    float TIME_TOTAL;
    float TIME_DECREASE_ON_WRONG;
    /// <summary>
    /// Not const because SetTotalTime can override it; once timeLeft is at or below it, UpdateTimer
    /// starts the warning visuals.
    /// </summary>
    float TIME_LEFT_TO_WARNING = 30;
    const float TIME_LEFT_TO_WARNING_SOUND = 11;
    const float WARNING_SOUND_INTERVAL = 1;
    /// <summary>
    /// UpdateTimer calls ShowMoreTimeVideoButton every frame once timeLeft is at or below this; the
    /// isShowMoreTime flag makes only the first call count.
    /// </summary>
    const float TIME_LEFT_TO_SHOW_AD = 51;
    public const float ADD_TIME_IN_GAME = 60;
    public const float ADD_TIME_ON_FAIL = 60;
    [SerializeField]
    Canvas canvas;
    [SerializeField]
    HorizontalLayoutGroup list;
    [SerializeField]
    GameObject listItemPrefab;
    [SerializeField]
    Image clock;
    [SerializeField]
    Image clockPointer;
    [SerializeField]
    RotationPivot clockPointerPivot;
    [SerializeField]
    RotationPivot clockPointerPivotMin;
    [SerializeField]
    Text foundCount;
    [SerializeField]
    Text digitTime;
    [SerializeField]
    Image progress;
    [SerializeField]
    Image warningBg;
    [SerializeField]
    Sprite[] progressImgs;
    [SerializeField]
    GameObject moreTime;
    [SerializeField]
    ScrollRect scrollView;
    [SerializeField]
    RectTransform scrollViewContent;
    [SerializeField]
    Mask viewportMask;
    [SerializeField]
    HorizontalLayoutGroup listView;
    [SerializeField]
    Transform trophy;
    int differencesCount;
    int bingoCount;
    DifferencesListItem[] differencesItems;
    public Action OnTimeoutAction { get; set; }
    float timeLeft;
    /// <summary>
    /// Only UpdateTimer moves it forward (0 to 1 at the warning threshold, 1 to 2 in the same
    /// frame, 2 to 3 at the sound threshold). Only initConfig and OnAddTime set it back to 0.
    /// </summary>
    int timeState; // 0.none 1.warning 2.timer animation 3.warning animation
    /// <summary>
    /// Set by OnTimeout. While true, UpdateTimer returns at once and Wrong pins timeLeft to 0;
    /// OnAddTime and initConfig clear it.
    /// </summary>
    bool isOver;
    /// <summary>
    /// Per-frame countdown that gates PlayWarningSound to about one sound per second.
    /// </summary>
    float countDownTimer = 1;
    bool isPause;
    bool isShowMoreTime;
    bool isRewarded;
    bool isClickVideoBtn;
    Color digitTimeColor;
    /// <summary>
    /// Layout spacing captured in Start; it is the width added to the scroll content for each slot
    /// beyond the fifth.
    /// </summary>
    float perDiffWidthExtra;
    Sequence warningBySequence;
    Sequence clockAnimSequence;

    /// <summary>
    /// Restores timer state from config. It leaves bingoCount, isRewarded and isClickVideoBtn
    /// unchanged.
    /// </summary>
    void initConfig()
    {
        TIME_TOTAL = ConfigController.GetLevelTime();
        TIME_DECREASE_ON_WRONG = UserStrategy.GetPunishTime();
        timeLeft = TIME_TOTAL;
        timeState = 0;
        isOver = false;
        countDownTimer = 1;
        isPause = false;
        isShowMoreTime = false;
    }

    void Awake()
    {
        initConfig();
    }

    // Use this for initialization
    void Start()
    {
        digitTimeColor = digitTime.color;
        perDiffWidthExtra = listView.spacing;
        RegEvents();
        UpdateTimer();
    }

    void OnDestroy()
    {
        UnRegEvents();
    }

    void Update()
    {
        // The clamp at 0 makes UpdateTimer see per <= 0 on the next pass and fire OnTimeout.
        if (!isPause)
        {
            timeLeft -= Time.deltaTime;
            if (timeLeft < 0)
            {
                timeLeft = 0;
            }
            UpdateTimer();
        }
    }

    /// <summary>
    /// Also refills timeLeft to the new total, while a null optional argument keeps the current
    /// value. For example, SetTotalTime(120, 5) gives 120 s with a 5 s penalty and keeps the
    /// warning threshold.
    /// </summary>
    public void SetTotalTime(float totalTime, float? DecreastTime = null, float? LeftTime = null)
    {
        TIME_TOTAL = totalTime;
        timeLeft = TIME_TOTAL;
        if (DecreastTime != null)
        {
            TIME_DECREASE_ON_WRONG = DecreastTime.Value;
        }
        if (LeftTime != null)
        {
            TIME_LEFT_TO_WARNING = LeftTime.Value;
        }
    }

    /// <summary>
    /// The cast truncates, so a total of 180 with 42.7 s left returns 137.
    /// </summary>
    public int GetElapsedTime()
    {
        return (int)(TIME_TOTAL - timeLeft);
    }

    public float GetTimeLeft()
    {
        return timeLeft;
    }

    /// <summary>
    /// Adds 10 s only when 5 s or less remain; it does not touch isOver or timeState.
    /// </summary>
    public void UpdateTimeAfterVideoClose()
    {
        if (timeLeft <= 5)
        {
            timeLeft += 10;
        }
    }

    /// <summary>
    /// Order matters: the content width is set before the slots are instantiated, and
    /// differencesItems must exist before any Bingo call.
    /// </summary>
    public void SetDifferencesCount(int count)
    {
        differencesCount = count;
        SetScrollViewContentWidth();
        UpdateFoundCount();
        GenDiffListItems();
        ScrollForTheFirstTime();
    }

    void GenDiffListItems()
    {
        differencesItems = new DifferencesListItem[differencesCount];
        for (int i = 0; i < differencesCount; i++)
        {
            GameObject instance = GameObject.Instantiate(listItemPrefab, list.transform);
            DifferencesListItem dlItem = instance.GetComponent<DifferencesListItem>();
            differencesItems[i] = dlItem;
        }
    }

    /// <summary>
    /// The extra width is added to the current width rather than set outright. For example, 8
    /// differences with spacing 100 adds 300.
    /// </summary>
    void SetScrollViewContentWidth()
    {
        if (differencesCount > 5)
        {
            float totalWidthExtra = (differencesCount - 5) * perDiffWidthExtra;
            scrollViewContent.sizeDelta = new Vector2(scrollViewContent.sizeDelta.x + totalWidthExtra, scrollViewContent.sizeDelta.y);
        }
    }

    /// <summary>
    /// Fills slots in order and returns null once every slot is filled. The count label updates at
    /// once, while the scroll is scheduled 1.8 s later with this component passed to
    /// Timer.Schedule.
    /// </summary>
    public DifferencesListItem Bingo(Sprite clueSprite, float? delay = null)
    {
        if (bingoCount >= differencesCount)
        {
            return null;
        }
        bingoCount += 1;
        DifferencesListItem dlItem = differencesItems[bingoCount - 1];
        dlItem.Bingo(clueSprite, delay);
        Timer.Schedule(1.8f, () =>
        {
            ScrollIfNeeded();
        }, this);
        UpdateFoundCount();
        return dlItem;
    }

    void UpdateFoundCount()
    {
        foundCount.text = string.Format("({0}/{1})", bingoCount, differencesCount);
    }

    void ScrollIfNeeded()
    {
        if (bingoCount >= 5)
        {
            // Integer division in the next line makes the scroll move in steps of five finds. With
            // 12 differences, perProgress is (5 + 2) / 12 ≈ 0.583, so 5 to 9 finds scroll to
            // 0.583. With 7 differences, perProgress is 1, so 5 finds jump to the end.
            float perProgress = (5 + differencesCount % 5) * 1.0f / differencesCount;
            float to = bingoCount / 5 * perProgress;
            scrollView.DOHorizontalNormalizedPos(to, 0.2f);
        }
        else
        {
            scrollView.DOHorizontalNormalizedPos(0f, 0.2f);
        }
    }

    void ScrollForTheFirstTime()
    {
        // Runs only when the row overflows and the saved flag is unset. The flag is saved before
        // the tween starts, so the guide plays once per saved prefs even if it is interrupted.
        if (differencesCount > 5 && !CPlayerPrefs.GetBool("bottom_bar_diff_list_scroll_guide", false))
        {
            CPlayerPrefs.SetBool("bottom_bar_diff_list_scroll_guide", true);
            // After 2 s it overshoots to 1.5, holds for 1.5 s, then springs back to -0.2 to show
            // that the row scrolls.
            DOTween.Sequence()
            .AppendInterval(2)
            .Append(scrollView.DOHorizontalNormalizedPos(1.5f, 0.6f))
            .AppendInterval(1.5f)
            .Append(scrollView.DOHorizontalNormalizedPos(-0.2f, 0.35f));
        }
    }

    public void Wrong()
    {
        if (!isOver)
        {
            // This can push timeLeft below zero. UpdateTimer treats any per <= 0 as a timeout, and
            // the next unpaused Update clamps the value.
            timeLeft -= TIME_DECREASE_ON_WRONG;
        }
        else
        {
            timeLeft = 0;
        }
    }

    public void UpdateTimer()
    {
        if (isOver)
        {
            return;
        }
        // per * TIME_TOTAL equals timeLeft, so the second hand is at 360 × timeLeft degrees under
        // 60 s and at 6 × timeLeft degrees otherwise. With 90 s left that is 540°. The minute hand
        // makes one turn over the whole level.
        float per = timeLeft / TIME_TOTAL;
        if (per <= 0)
        {
            digitTime.text = TimeUtil.TimeFormatInMinSec(0);
            // OnTimeout sets isOver, so this branch runs once until OnAddTime or Reset.
            OnTimeout();
        }
        else
        {
            progress.fillAmount = per;
            digitTime.text = TimeUtil.TimeFormatInMinSec((int)timeLeft);
            if (timeLeft < 60)
            {
                clockPointerPivot.SetRotation(Quaternion.Euler(0, 0, 360 * per * TIME_TOTAL));
            }
            else
            {
                clockPointerPivot.SetRotation(Quaternion.Euler(0, 0, 360 * per * TIME_TOTAL / 60));
            }

            clockPointerPivotMin.SetRotation(Quaternion.Euler(0, 0, 360 * per));
            if (timeState == 0 && timeLeft <= TIME_LEFT_TO_WARNING)
            {
                timeState = 1;
            }

        }

        // State 1 lasts a single pass: it swaps to the warning sprite and red digits, starts the
        // looping clock shake and one non-looping flash, then advances to 2.
        if (timeState == 1)
        {
            progress.sprite = progressImgs[1];
            Color col;
            col = new Color();
            ColorUtility.TryParseHtmlString("#C1281B", out col);
            digitTime.color = col;
            PlayTimerAnimation();
            PlayWarningAnimation(false);
            timeState = 2;
        }
        if (timeState == 2 && timeLeft <= TIME_LEFT_TO_WARNING_SOUND)
        {
            // Assigns a new looping flash sequence to warningBySequence in place of the one-shot
            // sequence.
            PlayWarningAnimation(true);
            timeState = 3;
        }

        // Called on every pass that reaches here; it does its own gating.
        PlayWarningSound();

        if (timeLeft <= TIME_LEFT_TO_SHOW_AD)
        {
            ShowMoreTimeVideoButton();
        }

    }

    public void PlayWarningSound()
    {
        // The sound fires in frames where countDownTimer is still at least 1, which is right after
        // a reset to 1. The timer then drains by deltaTime and is reset once it reaches 0.
        if (timeLeft <= TIME_LEFT_TO_WARNING_SOUND && timeLeft >= 0 && countDownTimer >= 1)
        {
            SoundManager.CountDownSound();
        }
        countDownTimer -= Time.deltaTime;
        if (countDownTimer <= 0)
        {
            countDownTimer = 1;
        }
    }

    public void PlayTimerAnimation()
    {
        // SetLoops(-1) makes the shake endless; it stops only through StopTimerAnimation, which
        // ResetTimerUI calls.
        clockAnimSequence = DOTween.Sequence()
        .Append(clock.transform.DOShakePosition(0.3f, new Vector3(2.5f, 0), 10, 90, false, true))
        .Join(clock.transform.DOShakeRotation(0.3f, new Vector3(0f, 0f, 20), 10, 90f, true))
        .SetLoops(-1);
    }

    public void StopTimerAnimation()
    {
        clockAnimSequence.Kill();
    }

    public void PlayWarningAnimation(bool isLoop)
    {
        warningBg.gameObject.SetActive(true);
        UnityUtil.SetAlpha(warningBg, 0);
        // One cycle lasts 2 s: fade in to 0.65 over 0.6 s, hold 0.4 s, fade out over 0.6 s, hold
        // 0.4 s.
        warningBySequence = DOTween.Sequence()
        .Append(warningBg.DOFade(0.65f, 0.6f).SetEase(Ease.OutCubic))
        .AppendInterval(0.4f)
        .Append(warningBg.DOFade(0.0f, 0.6f).SetEase(Ease.OutCubic))
        .AppendInterval(0.4f);
        if (isLoop)
        {
            warningBySequence.SetLoops(-1);
        }
    }

    public void StopWarningAnimation()
    {
        warningBg.gameObject.SetActive(false);
        warningBySequence.Kill();
    }

    public void Clear()
    {
        // Destroy is deferred to the end of the frame, so childCount and the indices stay stable
        // during the loop. differencesItems is left as is until the next SetDifferencesCount.
        for (int i = 0; i < list.transform.childCount; ++i)
        {
            GameObject.Destroy(list.transform.GetChild(i).gameObject);
        }
        bingoCount = 0;
    }

    public void OnTimeout()
    {
        // isOver is set before the callbacks run; the local OnTimeoutAction fires before the
        // global GameTimeoutEvent.
        isOver = true;
        progress.sprite = progressImgs[1];
        progress.fillAmount = 0;
        if (OnTimeoutAction != null)
        {
            OnTimeoutAction();
        }
        GameEvents.GameTimeoutEvent.Invoke();
    }

    /// <summary>
    /// OnWin, OnFail and Pause all only stop the countdown; Resume is the only way back.
    /// </summary>
    public void OnWin()
    {
        isPause = true;
    }

    public void OnFail()
    {
        isPause = true;
    }

    public void Pause()
    {
        isPause = true;
    }

    public void Resume()
    {
        isPause = false;
    }

    /// <summary>
    /// Restores time and visuals but not the difference list; Clear handles that.
    /// </summary>
    public void Reset()
    {
        initConfig();
        ResetTimerUI();
    }

    public void OnAddTime(float extraTime)
    {
        // Adds to the remaining time, not the total. For example, a total of 180 with 0 left plus
        // 60 gives per ≈ 0.33. Setting timeState to 0 lets the warnings fire again if time is
        // still below the threshold.
        timeLeft += extraTime;
        isOver = false;
        countDownTimer = 1;
        isPause = false;
        timeState = 0;
        ResetTimerUI();
    }

    void ResetTimerUI()
    {
        StopTimerAnimation();
        StopWarningAnimation();
        progress.sprite = progressImgs[0];
        digitTime.color = digitTimeColor;
    }

    public void OnMoreTimeButtonClick()
    {
        // Only this method sets the flag, and nothing shown clears it. The button grants
        // ADD_TIME_ON_FAIL immediately and at most once for the component's lifetime.
        if (isClickVideoBtn)
        {
            return;
        }
        isClickVideoBtn = true;
        PlayAddTimeAnim(true, ADD_TIME_ON_FAIL);
        FirebaseAnalyticsUtil.recordUserBehavior("Play_adtime_btn_click");

    }

    public void ShowMoreTimeVideoButton()
    {
        // The flag is set before the ad-loaded check, so if no ad is ready the button stays hidden
        // until initConfig runs again.
        if (isShowMoreTime || WalletManager.Instance.IsHeartsInfinite())
        {
            return;
        }
        isShowMoreTime = true;
        if (AppRewardAd.MoreTime.IsLoadedWhenShow())
        {
            moreTime.SetActive(true);
            CustomUtil.SetGroupAlpha(moreTime, 0);
            CustomUtil.DoGroupFade(moreTime, 1, 0.2f);

            // After a 1 s pause, seven 0.14 s rotations make a wobble that loops forever; no
            // reference is kept to it.
            DOTween.Sequence().AppendInterval(1)
            .Append(moreTime.transform.DOLocalRotate(new Vector3(0, 0, -10), 0.14f))
            .Append(moreTime.transform.DOLocalRotate(new Vector3(0, 0, 15), 0.14f))
            .Append(moreTime.transform.DOLocalRotate(new Vector3(0, 0, -24), 0.14f))
            .Append(moreTime.transform.DOLocalRotate(new Vector3(0, 0, 30), 0.14f))
            .Append(moreTime.transform.DOLocalRotate(new Vector3(0, 0, -18), 0.14f))
            .Append(moreTime.transform.DOLocalRotate(new Vector3(0, 0, 12), 0.14f))
            .Append(moreTime.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.14f))
            .SetLoops(-1);
            FirebaseAnalyticsUtil.recordUserBehavior("Play_adtime_show");
        }
    }

    public void PlayAddTimeAnim(bool addMoreTime, float extraTime)
    {
        // The button fades out in either case; only when addMoreTime is true does the add-time
        // animation play and time get added.
        CustomUtil.DoGroupFade(moreTime, 0, 0.2f);
        if (addMoreTime)
        {
            AddTimeAnim.Show(canvas.transform, extraTime, null);   
            OnAddTime(extraTime);
        }
            
    }

    private void RegEvents()
    {
        // These event name strings must match the ones the ad code dispatches; UnRegEvents removes
        // the same four.
        EventDispatcher.AddEventListener<AppEvent<string>>("moreTimeVideoRewarded", OnVideoReward);
        EventDispatcher.AddEventListener<AppEvent>("moreTimeVideoLoaded", OnVideoLoaded);
        EventDispatcher.AddEventListener<AppEvent>("moreTimeVideoClosed", OnVideoClosed);
        GameEvents.OpeningOutEvent.AddListener(OnOpeningOut);
    }

    private void UnRegEvents()
    {
        EventDispatcher.RemoveEventListener<AppEvent<string>>("moreTimeVideoRewarded", OnVideoReward);
        EventDispatcher.RemoveEventListener<AppEvent>("moreTimeVideoLoaded", OnVideoLoaded);
        EventDispatcher.RemoveEventListener<AppEvent>("moreTimeVideoClosed", OnVideoClosed);
        GameEvents.OpeningOutEvent.RemoveListener(OnOpeningOut);
    }

    private void OnVideoReward(AppEvent<string> evt)
    {
        // isRewarded stays true from the reward until the video closes, and while it is set
        // OnVideoLoaded leaves the button disabled.
        isRewarded = true;
    }

    private void OnVideoLoaded(AppEvent evt)
    {
        if (!isClickVideoBtn && !isRewarded)
        {
            moreTime.GetComponent<Button>().interactable = true;
        }
    }

    private void OnVideoClosed(AppEvent evt)
    {
        isRewarded = false;
    }

    public void HideMask()
    {
        viewportMask.enabled = false;
    }

    void OnOpeningOut()
    {
        viewportMask.enabled = true;
    }

    public void CollectFinishAnimation()
    {
        // Unity's object bool test skips the pulse when the trophy is missing or destroyed; the
        // pulse scales to 1.2 and settles back to 1.
        if (trophy)
        {
            DOTween.Sequence()
            .Append(trophy.transform.DOScale(1.2f, 0.3f).SetEase(Ease.InBack))
            .Append(trophy.transform.DOScale(1f, 0.5f));
        }
    }

}

/*
 * Counts down a challenge time limit each frame and shows it as text and as a fill bar. The limit
 * arrives through ChallengeTimeLimitEvent. While the timer is not paused, Update lowers timeLeft,
 * stops it at zero and broadcasts the seconds left. It raises ChallengeTimeOutEvent on the frame
 * the time reaches zero.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeTimer : MonoBehaviour
{
    public Text titleText;
    public Text timeText;
    public Image progress;

    private float timeLimit;
    private float timeLeft;
    private bool isPaused;

    void Awake()
    {
        GameEvents.ChallengeTimeLimitEvent.AddListener(OnTimeLimit);
    }

    void OnDestroy()
    {
        GameEvents.ChallengeTimeLimitEvent.RemoveListener(OnTimeLimit);
    }

    void Update()
    {
        if (isPaused || timeLeft <= 0)
        {
            return;
        }

        timeLeft -= Time.deltaTime;
        if (timeLeft < 0)
        {
            timeLeft = 0;
        }
        UpdateTime();
        GameEvents.ChallengeTimeLeftEvent.Invoke(timeLeft);

        if (timeLeft <= 0)
        {
            GameEvents.ChallengeTimeOutEvent.Invoke();
        }
    }

    private void OnTimeLimit(float time)
    {
        // Only the first limit received fills timeLeft; later limits change the bar's scale but
        // keep the running time.
        if (timeLimit <= 0)
        {
            timeLeft = time;
        }
        timeLimit = time;
        UpdateTime();
    }

    public void Reset()
    {
        timeLeft = timeLimit;
        UpdateTime();
    }

    public void Pause()
    {
        isPaused = true;
    }

    public void Resume()
    {
        isPaused = false;
    }

    public void SetTitle(string title)
    {
        titleText.text = title;
    }

    public void AddTime(float seconds, Action onDone)
    {
        timeLeft += seconds;
        UpdateTime();
        if (onDone != null)
        {
            onDone();
        }
    }

    private void UpdateTime()
    {
        timeText.text = Utils.TimeUtil.TimeFormatInMinSec(Mathf.CeilToInt(timeLeft));
        // The fill is timeLeft divided by timeLimit, clamped to 0..1, so 15 of 60 seconds gives
        // 0.25; a zero limit shows an empty bar.
        progress.fillAmount = timeLimit > 0 ? Mathf.Clamp01(timeLeft / timeLimit) : 0;
    }
}

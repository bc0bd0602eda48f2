/*
 * Runs named countdowns on a single MonoBehaviour, exposed through DefaultCenter, that ticks them
 * every frame. Each CountDownTimer works against Unix-second timestamps, so it reports whole
 * seconds however fast frames arrive. A timer reports once per second drop, and at zero it removes
 * itself from the dictionary before it reports 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utils;
using UnityEngine;
using Random = UnityEngine.Random;

public class CountDownCenter : MonoBehaviour
{
    public static CountDownCenter DefaultCenter { get; private set; }

    Dictionary<string, CountDownTimer> countdownDic;

    void Awake()
    {
        // Later Awake calls overwrite DefaultCenter, so the most recently awakened instance is the
        // one used.
        DefaultCenter = this;
        countdownDic = new Dictionary<string, CountDownTimer>();
    }

    void Update()
    {
        if (countdownDic == null || countdownDic.Count == 0)
        {
            return;
        }

        // Iterates over a copy of the keys because the end callback removes entries while the loop
        // is still running.
        foreach (var key in countdownDic.Keys.ToList())
        {
            // Another timer's callback may have stopped this key earlier in the same frame.
            if (!countdownDic.TryGetValue(key, out var countdown))
            {
                continue;
            }
            countdown.NotifyObserver(() =>
            {
                countdownDic.Remove(key);
            });
        }
    }

    public void StartCountDown(int seconds, string key, Action<int> callback)
    {
        // Reusing a key replaces that countdown and restarts it from the new duration.
        countdownDic[key] = new CountDownTimer(seconds, callback);
    }

    public void StopCountDown(string key)
    {
        if (countdownDic.ContainsKey(key))
        {
            countdownDic.Remove(key);
        }
    }
}

public class CountDownTimer
{
    public int TargetTimestamp { get; private set; }

    public Action<int> Callback { get; private set; }

    /// <summary>
    /// Last value passed to Callback; starting it one above the duration makes the first tick
    /// report the full duration.
    /// </summary>
    int calledSeconds;

    public CountDownTimer(int seconds, Action<int> callback)
    {
        TargetTimestamp = Utils.TimeUtil.GetCurrentUnixTimeStamp() + seconds;
        Callback = callback;
        calledSeconds = seconds + 1;
    }

    public void NotifyObserver(Action endCallback)
    {
        var remainSeconds = TargetTimestamp - Utils.TimeUtil.GetCurrentUnixTimeStamp();

        // Fires only when the remaining seconds have dropped. For example, with 10 seconds set at
        // time T, the timer reports 10 at T, stays silent for the rest of that second, and reports
        // 0 at T+10; a long frame can skip values.
        if (remainSeconds < calledSeconds)
        {
            calledSeconds = remainSeconds;

            if (calledSeconds < 0)
            {
                calledSeconds = 0;
            }

            // The removal runs before Callback(0), so a callback that starts the same key again is
            // not removed.
            if (calledSeconds == 0 && endCallback != null)
            {
                endCallback();
            }

            if (Callback != null)
            {
                Callback(calledSeconds);
            }
        }
    }
}

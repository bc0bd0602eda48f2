/*
 * Runs an action once after a delay by starting a coroutine on the sender, so the wait is tied to
 * that MonoBehaviour. Schedule uses scaled game time, and ScheduleRealtime ignores timeScale.
 */
using System;
using System.Collections;
using UnityEngine;

public static class Timer
{
    public static void Schedule(float time, Action action, MonoBehaviour sender)
    {
        Run(new WaitForSeconds(time), action, sender);
    }

    public static void ScheduleRealtime(float time, Action action, MonoBehaviour sender)
    {
        Run(new WaitForSecondsRealtime(time), action, sender);
    }

    public static void ScheduleEndOfFrame(Action action, MonoBehaviour sender)
    {
        Run(new WaitForEndOfFrame(), action, sender);
    }

    private static void Run(object wait, Action action, MonoBehaviour sender)
    {
        // With a null or destroyed sender (Unity's == null), the action never runs and no error is
        // raised.
        if (sender == null)
        {
            return;
        }
        sender.StartCoroutine(Wait(wait, action));
    }

    private static IEnumerator Wait(object wait, Action action)
    {
        yield return wait;
        action();
    }
}

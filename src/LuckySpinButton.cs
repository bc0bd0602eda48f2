/*
 * Spins a wheel image with speed falling linearly to zero over five seconds, then either restarts
 * the countdown when looping or stops updating for good.
 */
using UnityEngine;
using UnityEngine.UI;

public class LuckySpinButton : MonoBehaviour
{
    [SerializeField] protected Image wheel;
    private bool isStopped = false;
    private bool isLoop = false;

    float duration = 5f;

    private void Update()
    {
        if (isStopped)
        {
            return;
        }

        duration -= Time.deltaTime;
        if (duration <= 0 && !isStopped)
        {
            if (isLoop)
            {
                duration = 5f;
            }
            else
            {
                Stop();
            }
        }

        // Speed in degrees per second is the remaining time times 200, e.g. 1000 at the start and
        // 500 with 2.5 s left.
        SpinUpdate(duration * 200);
    }

    private void SpinUpdate(float speed)
    {
        // Skips the frame in which the countdown has gone below zero.
        if (speed <= 0)
        {
            return;
        }

        Vector3 angles = wheel.transform.rotation.eulerAngles;
        float add = speed * Time.deltaTime;

        angles.z += add;
        if (angles.z > 360)
        {
            angles.z -= 360f;
        }
        else if (angles.z < 360)
        {
            angles.z += 360;
        }

        wheel.transform.eulerAngles = angles;
    }

    public void Stop()
    {
        isStopped = true;
    }

    public void SetLoop(bool isLoop)
    {
        this.isLoop = isLoop;
    }
}

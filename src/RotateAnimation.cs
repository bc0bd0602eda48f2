/*
 * Turns the object every frame by transform.forward times speed times elapsed real seconds.
 * realtimeSinceStartup ignores Time.timeScale, so it keeps turning when the game's time scale is
 * 0. StopAnim halts it, and nothing clears the flag.
 */
using UnityEngine;

public class RotateAnimation : MonoBehaviour {

    /// <summary>
    /// 速度，单位：度
    /// </summary>
    public float speed = -75;
    private float lastTime = 0;
    private bool isCancled;
    void Start() {
        lastTime = Time.realtimeSinceStartup;
    }

    void Update() {
        if (isCancled) {
            return;
        }
        // For example, 0.02s elapsed at speed -75 gives -1.5 degrees for this frame.
        float deltaT = Time.realtimeSinceStartup - lastTime;
        transform.Rotate(transform.forward * (deltaT * speed));
        lastTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// 取消动画
    /// </summary>
    public void StopAnim() {
        isCancled = true;
    }
}

/*
 * Spawns a one-shot animation prefab from Resources "Prefabs/Animation/<prefabName>", one at a
 * time through the static correct reference. The new instance gets a TouchAnimation that plays the
 * sounds and places its Canvas at the origin on the main camera. It then passes the callback to
 * AnimationAutoDestroy, which waits out the Animator's current state, invokes the callback and
 * destroys the object.
 */
using System;
using UnityEngine;

public class TouchAnimation : MonoBehaviour {
    protected static GameObject correct;
    public Action callBack;
    public static void Show(string prefabName, Action callBack = null) {

        // A previous animation still alive is destroyed before the new one is created.
        if (null != correct) {
            Destroy(correct.gameObject);
        }

        correct = Instantiate(Resources.Load<GameObject>(string.Format("Prefabs/Animation/{0}", prefabName)));
        // The callback is set right after AddComponent, before this component's Start runs and
        // reads it.
        correct.AddComponent<TouchAnimation>().callBack = callBack;
    }

    private void Start() {
        SoundManager.StopOnlineMusic();
        // 播放音效
        SoundManager.OnlineGradeStarSound();

        // 设置出现位置
        Canvas canva = GetComponent<Canvas>();
        if (canva) {
            canva.worldCamera = Camera.main;
            canva.transform.position = Vector3.zero;
        }

        // 动画结束自动销毁
        this.gameObject.AddComponent<AnimationAutoDestroy>()
                .callBack = callBack;
    }
}

public class AnimationAutoDestroy : MonoBehaviour {
    public Action callBack;

    void Start() {
        Animator animator = GetComponent<Animator>();
        if (animator) {
            // The wait is the length of the layer 0 state at Start. With no Animator, neither the
            // callback nor the destroy is scheduled.
            Timer.Schedule(animator.GetCurrentAnimatorStateInfo(0).length, () => {
                if (null != callBack) {
                    callBack.Invoke();
                }
                Destroy(gameObject);
            }, this);
        }
    }
}

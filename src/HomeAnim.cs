/*
 * Runs the home intro once per session. The Animator plays it, and OnAnimEnd sets the static
 * isDisplayed flag, raises HomeAnimEndEvent, removes the Animator and starts the endless lightning
 * flicker. A later instance sees the flag in Awake and goes straight to the flicker.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HomeAnim : MonoBehaviour {
    public static bool isDisplayed;

    public Image lightning;
    private Animator animator;

    private void Awake() {
        animator = GetComponent<Animator>();

        if (isDisplayed) {
            Destroy(animator);
            PlayLoopAnim();
        }
    }

    // 动画结束播放
    public void OnAnimEnd() {
        isDisplayed = true;
        GameEvents.HomeAnimEndEvent.Invoke();
        Destroy(animator); //动画结束，关闭Animator
        PlayLoopAnim();
    }

    // 播放动画
    public void PlayLoopAnim() {
        // One cycle dims to 0.1 over 1s, flashes to 1 in 0.2s, dips to 0.1 in 0.1s, flashes to 1
        // in 0.2s and holds 1.2s, so it lasts 2.7s.
        DOTween.Sequence()
            .Append(lightning.DOFade(0.1f, 1))
            .Append(lightning.DOFade(1, 0.2f).SetEase(Ease.Flash))
            .Append(lightning.DOFade(0.1f, 0.1f))
            .Append(lightning.DOFade(1, 0.2f).SetEase(Ease.Flash))
            .AppendInterval(1.2f)
            .SetLoops(-1);
    }

}

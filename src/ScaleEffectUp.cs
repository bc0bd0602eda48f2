/*
 * Pops the object in from zero scale with a damped wobble. It overshoots to 1.1, then swings
 * around 1, each swing and step time about two-thirds of the last. It settles at exactly 1 after
 * 0.882s.
 */
using DG.Tweening;
using UnityEngine;

public class ScaleEffectUp : MonoBehaviour {

    void Start() {
        transform.localScale = Vector3.zero;
        Sequence seq = DOTween.Sequence();
        seq.Append(transform.DOScale(Vector3.one * 1.1f, 0.3f).SetEase(Ease.OutBack))
            .Append(transform.DOScale(Vector3.one * 0.97f, 0.2f))
            .Append(transform.DOScale(Vector3.one * 1.02f, 0.135f))
            .Append(transform.DOScale(Vector3.one * 0.987f, 0.09f))
            .Append(transform.DOScale(Vector3.one * 1.009f, 0.06f))
            .Append(transform.DOScale(Vector3.one * 0.994f, 0.04f))
            .Append(transform.DOScale(Vector3.one * 1.004f, 0.027f))
            .Append(transform.DOScale(Vector3.one * 0.998f, 0.018f))
            .Append(transform.DOScale(Vector3.one * 1f, 0.012f));
    }


}

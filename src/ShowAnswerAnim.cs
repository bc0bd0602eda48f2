/*
 * Pulses the scale up to 1.2 over 1.5s and back to 1 over 1s, forever.
 */
using DG.Tweening;
using UnityEngine;

public class ShowAnswerAnim : MonoBehaviour {
    void Start() {
        Sequence sequence = DOTween.Sequence();
        sequence.Append(transform.DOScale(1.2f, 1.5f))
            .Append(transform.DOScale(1, 1f))
            .SetLoops(-1);
    }
}

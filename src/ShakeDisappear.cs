/*
 * Rocks the object to +12 and -12 degrees about Z, twice, for 0.4s in total, then destroys its
 * GameObject.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 抖动消失
/// </summary>
public class ShakeDisappear : MonoBehaviour {
    void Start() {
        Sequence seq = DOTween.Sequence();
        seq.Append(transform.DOLocalRotate(new Vector3(0, 0, 12), 0.1f))
            .Append(transform.DOLocalRotate(new Vector3(0, 0, -12), 0.1f)).SetLoops(2)
            .OnComplete(() => {
                Destroy(gameObject);
            });
    }
}

/*
 * Applies startValue through SetAlpha on the required Image, then fades it to targetValue over
 * duration seconds and back again, forever, as a DOTween yoyo loop.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class FadeEffect : MonoBehaviour {

    [SerializeField]
    private float startValue;
    [SerializeField]
    private float targetValue = 1f;
    [SerializeField]
    private float duration = 2f;

    private void Start() {
        Image image = GetComponent<Image>();

        image.SetAlpha(startValue);
        image.DOFade(targetValue, duration).SetLoops(-1, LoopType.Yoyo);
    }
}

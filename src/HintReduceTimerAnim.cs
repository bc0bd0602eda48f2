/*
 * Shows a "-Ns" penalty label that rises 150 units while it fades out, both over one second. After
 * that the object destroys itself.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HintReduceTimerAnim : MonoBehaviour
{
    [SerializeField] private Image clock;
    [SerializeField] private Image clockPoint;
    [SerializeField] private Text reduceText;
    private float reduceTime;

    /// <summary>
    /// Must be called before Start runs, for example in the same frame as instantiation; otherwise
    /// the label shows 0.
    /// </summary>
    public void Init(float v)
    {
        reduceTime = v;
    }

    private void Start()
    {
        reduceText.text = string.Format("-{0}s", reduceTime.ToString(""));

        // These fades run alongside the rise, so the label is fully transparent when it is
        // destroyed.
        clock.DOFade(0f, 1);
        clockPoint.DOFade(0f, 1);
        reduceText.DOFade(0f, 1);

        var seq = DOTween.Sequence();

        var rect = GetComponent<RectTransform>();
        var posY = rect.anchoredPosition.y;
        seq.Append(rect.DOAnchorPosY(posY + 150f, 1f))
           .OnComplete(() =>
           {
               Destroy(gameObject);
           });
    }
}

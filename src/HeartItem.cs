/*
 * Heart indicator that breaks on a wrong answer. Wrong starts BrokenAnim, which calls itself from
 * each sequence's OnComplete. Each pass adds 2 to shakeX and moves the heart right, to centre,
 * left and to centre again, taking 4 × 0.03 s. With a fresh item the offsets are 2, 4, 6, 8 and 10
 * over about 0.6 s, and then the whole heart is swapped for its two broken halves.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HeartItem : MonoBehaviour
{
    private const int SHAKE_COUNT_MAX = 5;
    private const float SHAKE_DURATION = 0.03f;
    [SerializeField] public Image defaultImg;
    [SerializeField] public Image heartImg;
    [SerializeField] public Image heartBrokenImgLeft;
    [SerializeField] public Image heartBrokenImgRight;

    Vector2 originPosition;
    /// <summary>
    /// Kept across calls: once it reaches SHAKE_COUNT_MAX, a later Wrong skips the shaking and goes
    /// straight to the broken images.
    /// </summary>
    int shakeCount = 0;

    // Start is called before the first frame update
    void Start()
    {
        originPosition = heartImg.rectTransform.localPosition;
    }

    public void Wrong()
    {
        BrokenAnim(() =>  { HeartBrokenAnim(); }, 0);
    }
    void BrokenAnim(System.Action onComplete, float shakeX)
    {
       if(shakeCount >= SHAKE_COUNT_MAX)
        {
            if (null != onComplete)
                onComplete();
            return;
        }
        shakeCount++;
        shakeX += 2;
        // Targets are absolute local positions with y set to 0, not offsets from the heart's
        // current position.
        DOTween.Sequence()
            .Append(heartImg.rectTransform.DOLocalMove(new Vector2(shakeX, 0), SHAKE_DURATION).SetEase(Ease.Flash))
            .Append(heartImg.rectTransform.DOLocalMove(new Vector2(0, 0), SHAKE_DURATION).SetEase(Ease.Linear))
            .Append(heartImg.rectTransform.DOLocalMove(new Vector2(-shakeX, 0), SHAKE_DURATION).SetEase(Ease.Flash))
            .Append(heartImg.rectTransform.DOLocalMove(new Vector2(0, 0), SHAKE_DURATION).SetEase(Ease.Linear))
            .OnComplete(() => {
                BrokenAnim(onComplete, shakeX);
            });
    }
    void HeartBrokenAnim()
    {
        heartImg.gameObject.SetActive(false);
        heartBrokenImgLeft.gameObject.SetActive(true);
        heartBrokenImgRight.gameObject.SetActive(true);
    }

}

/*
 * A one-shot effect: the image appears at three-quarter size and fades in over 0.1 s, grows and
 * rises 50 units over 1 s, fades out from 0.75 s, then destroys itself.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class SuspectMatchAnim : MonoBehaviour
{
    private Image image;

    void Awake()
    {
        image = GetComponent<Image>();
        UnityUtil.SetAlpha(image, 0);

        image.transform.localScale = Vector3.one * 0.75f;
    }

    void Start()
    {
        image.DOFade(1, 0.1f);
        image.transform.DOScale(1f, 1f).SetEase(Ease.OutExpo);
        image.rectTransform.DOAnchorPosY(image.rectTransform.anchoredPosition.y + 50f, 1f);

        image.DOFade(0, 0.25f).SetDelay(0.75f).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }
}

/*
 * Runs two endless DOTween loops on a play button. One is a scale bounce. The other plays a light
 * flash, then slides a progress bar to anchored x 342.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HomePlayBtnAnim : MonoBehaviour {
    public Image light;
    public RectTransform progress;

    void Start() {

        RectTransform lightRect = light.GetComponent<RectTransform>();

        // 按钮缩放动画
        Sequence seq = DOTween.Sequence();
        // 0.5 + 0.2 + 0.2 + 0.2 + 2.5 gives a 3.6s cycle.
        seq.Append(transform.DOScale(1.2f, 0.5f))
            .Append(transform.DOScale(1f, 0.2f))
            .Append(transform.DOScale(1.1f, 0.2f))
            .Append(transform.DOScale(1f, 0.2f))
            .AppendInterval(2.5f)
            .SetLoops(-1);

        // 光效和进度条动画
        Sequence lightSeq = DOTween.Sequence();
        // Joined tweens run together with the fade. The steps total 0.3 + 0.2 + 0.5 + 0.6 + 2 =
        // 3.6s, the same length as the bounce cycle, so the two loops keep in step.
        lightSeq.Append(light.DOFade(1f, 0.3f))
            .Join(lightRect.DOScale(1f, 0.3f))
            .Join(lightRect.DORotate(new Vector3(0, 0, 0), 0.3f))
            .Append(light.DOFade(0f, 0.2f))
            .Join(lightRect.DOScale(0.5f, 0.2f))
            .AppendInterval(0.5f)
            .Append(progress.DOAnchorPosX(342, 0.6f))
            .AppendInterval(2f)
            .SetLoops(-1);

    }

}

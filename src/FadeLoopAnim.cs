/*
 * Hides the text, then after 2 s loops forever: fade in over 0.5 s, hold 1 s, fade out over 0.8 s,
 * pause 0.3 s, a 2.6 s cycle.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FadeLoopAnim : MonoBehaviour
{
    public Text text;

    private void Start()
    {
        text.SetAlpha(0f);

        Timer.Schedule(2f, () =>
        {
            DG.Tweening.DOTween.Sequence()
                .Append(text.DOFade(1f, 0.5f).SetEase(Ease.Flash))
                .AppendInterval(1f)
                .Append(text.DOFade(0f, 0.8f).SetEase(Ease.Linear))
                .AppendInterval(.3f)
                .SetLoops(-1);
        }, this);
    }
}

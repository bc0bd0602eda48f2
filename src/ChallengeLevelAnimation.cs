/*
 * Plays a level-change transition on plain static state, without needing a scene component. One of
 * two outgoing tweens is picked at random for the old pair of rects. Tweens that move the incoming
 * upRect and downRect to the anchored origin are joined to it, and onCompleted runs at the end. A
 * single lazily created instance holds the table of outgoing tweens.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class ChallengeLevelAnimation
{
    /// <summary>
    /// Shared instance, created on first use and reused by every later call.
    /// </summary>
    static ChallengeLevelAnimation ani;

    float duration = 0.50f;
    Func<RectTransform, RectTransform, RectTransform, RectTransform, Sequence>[] funcs;

    public static void ShowAnimation(RectTransform old1, RectTransform old2, RectTransform upRect, RectTransform downRect, Action onCompleted)
    {
        if (ani == null)
        {
            ani = new ChallengeLevelAnimation();
        }
        ani.ShowNextLevelAni(old1, old2, upRect, downRect, onCompleted);
    }

    /// <summary>
    /// Picks x from {-1, 0, 1} and y from {0, 1}, and retries whenever both are zero, leaving five
    /// possible offsets. For example, anchoredPosition (0, 0) with sizeDelta (100, 200), x = -1 and
    /// y = 1 gives (-100, 200).
    /// </summary>
    public static Vector2 GetAnchoredPosiotion(RectTransform rect)
    {
        int x = UnityEngine.Random.Range(-1, 2);
        int y = UnityEngine.Random.Range(0, 2);
        // 避免x，y同时为0的情况
        if (x == y && x == 0)
        {
            return GetAnchoredPosiotion(rect);
        }
        return new Vector2(rect.anchoredPosition.x + rect.sizeDelta.x * x, rect.anchoredPosition.y + rect.sizeDelta.y * y);
    }

    void ShowNextLevelAni(RectTransform old1, RectTransform old2, RectTransform upRect, RectTransform downRect, Action onCompleted)
    {
        AnimationInit();
        // The later SetEase call decides the ease, so all these tweens use InBack. The incoming
        // moves are joined to the chosen outgoing sequence, so both halves run at the same time
        // over duration.
        funcs[UnityEngine.Random.Range(0, funcs.Length)](old1, old2, upRect, downRect)
            .Join(upRect.DOAnchorPos(Vector2.zero, duration).SetEase(Ease.OutCubic, 1).SetEase(Ease.InBack))
            .Join(downRect.DOAnchorPos(Vector2.zero, duration).SetEase(Ease.OutCubic, 1).SetEase(Ease.InBack)).OnComplete(() =>
            {
                // Invoked without a null check, so callers must pass a non-null action.
                onCompleted();
            });
    }

    Sequence RandomTween1(RectTransform old1, RectTransform old2, RectTransform upRect, RectTransform downRect)
    {
        // Sends the old rects to the mirror of where the new rects start, so they leave on the
        // side opposite to the one the new rects enter from.
        return DOTween.Sequence().Append(old1.DOAnchorPos(-upRect.anchoredPosition, duration).SetEase(Ease.OutCubic, 1).SetEase(Ease.InBack))
        .Join(old2.DOAnchorPos(-downRect.anchoredPosition, duration).SetEase(Ease.OutCubic, 1).SetEase(Ease.InBack));
    }

    Sequence RandomTween2(RectTransform old1, RectTransform old2, RectTransform upRect, RectTransform downRect)
    {
        // Shrinks the old rects to 0.8 in place instead of moving them away.
        return DOTween.Sequence().Append(old1.DOScale(Vector3.one * 0.8f, duration).SetEase(Ease.InBack))
        .Join(old2.DOScale(Vector3.one * 0.8f, duration).SetEase(Ease.InBack));
    }

    void AnimationInit()
    {
        if (funcs == null)
        {
            // Built only once, because the delegates are bound to this instance.
            funcs = new Func<RectTransform, RectTransform, RectTransform, RectTransform, Sequence>[] { RandomTween1, RandomTween2 };
        }
    }
}

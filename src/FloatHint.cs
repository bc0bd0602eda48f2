/*
 * Spawns a hint image on a canvas at a start point, flies it along a curved path to an answer's
 * position, then fades it out and destroys it. Both Show overloads load the same prefab and pass
 * the target to PlayAnim on the new instance. Only the AnswerPosition overload can swap the
 * sprite.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FloatHint : MonoBehaviour
{
    /// <summary>
    /// 显示一个特效 从起始节点飞到结束节点
    /// </summary>
    /// <param name="canvas">相片画布</param>
    /// <param name="from">起点</param>
    /// <param name="answerPosition">终点(消除item的坐标)</param>
    /// <param name="onComplete">完成事件</param>
    /// <param name="sprite">特效图片</param>
    public static void Show(Canvas canvas, Vector2 from, AnswerPosition answerPosition, Action onComplete, Sprite sprite = null)
    {
        var go = Resources.Load<GameObject>("Prefabs/Hint/FloatHint");
        go = Instantiate(go, canvas.transform);
        go.transform.position = from;

        var image = go.GetComponent<Image>();
        // The sprite is replaced only when the prefab has an Image and a sprite was passed.
        // Otherwise the prefab's own picture stays.
        if (image && sprite)
        {
            image.sprite = sprite;
        }

        var hint = go.GetComponent<FloatHint>();
        // If the prefab has no FloatHint component, no animation runs and onComplete is never
        // called.
        if (hint)
        {
            hint.PlayAnim(answerPosition.Position, onComplete);
        }
    }

    public static void Show(Canvas canvas, Vector2 from, NewModeAnswerPosition answerPosition, Action onComplete)
    {
        var go = Resources.Load<GameObject>("Prefabs/Hint/FloatHint");
        go = Instantiate(go, canvas.transform);
        go.transform.position = from;
        var hint = go.GetComponent<FloatHint>();
        if (hint)
        {
            hint.PlayAnim(answerPosition.Position, onComplete);
        }
    }

    public void PlayAnim(Vector2 to, Action onComplete)
    {
        var pathPoints = GetMovePath.GetDiamondMovePath(transform.position, to, ParticleMoveType.LeftUpSmall).ToArray();


        var image = GetComponent<Image>();
        var anim = DOTween.Sequence();
        // The move along the path and the shrink to 0.8 run together for 1.5 seconds. After a 0.15
        // second pause comes a 0.35 second fade, so the whole effect lasts 2 seconds.
        anim.Append(transform.DOPath(pathPoints, 1.5f).SetEase(Ease.OutCubic));
        anim.Join(transform.DOScale(.8f, 1.5f).SetEase(Ease.OutCubic));
        anim.AppendInterval(.15f);
        anim.Append(image.DOFade(0, .35f));
        anim.OnComplete(() =>
        {
            // The object is destroyed before the callback runs.
            Destroy(gameObject);
            onComplete?.Invoke();
        });
    }
}

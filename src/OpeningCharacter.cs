/*
 * Slides one character image in from beyond the screen edge and back out again. Start records the
 * designed X and parks the image off-screen on the side given by moveDirection. Show then waits
 * startDelay, slides the image to its designed X and holds it for stayDuration. It then either
 * reports completion, or with autoMoveOut leaves first and reports once it is gone. PlayOutAnim
 * slides back to the parked X and destroys the object.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class OpeningCharacter : MonoBehaviour
{
    public MoveDirection moveDirection;
    public bool autoMoveOut;
    public float startDelay;

    public float moveDuration = .45f;
    public float stayDuration = 3;

    private float initPosX;
    private float movePosX;

    private Image image;
    private RectTransform rectTransform;
    private Action onComplete;

    private bool isPlayingOutAnim;


    private void Awake()
    {
        image = GetComponent<Image>();
        
        rectTransform = GetComponent<RectTransform>();
    }

    private void Start()
    {
        initPosX = rectTransform.anchoredPosition.x;
        // The offset is half the screen width plus half the image width, e.g. screen 1080 and
        // image 400 give 740. Left then parks at initPosX − 740; otherwise it parks at initPosX +
        // 740.
        movePosX = Screen.width / 2f + rectTransform.rect.width / 2;
        if (moveDirection == MoveDirection.Left)
        {
            movePosX = initPosX - movePosX;
        }
        else
        {
            movePosX = initPosX + movePosX;
        }
        rectTransform.anchoredPosition = new Vector2(movePosX, rectTransform.anchoredPosition.y);
    }

    public void Show(int index, Action onComplete)
    {
        this.onComplete = onComplete;

        PlayInAnim(index);
    }

    private void PlayInAnim(int index)
    {
        var dotweenSeq = DOTween.Sequence()
            .AppendInterval(startDelay)
            .Append(rectTransform
                .DOAnchorPosX(initPosX, moveDuration)
                .SetEase(Ease.OutBack))
            .AppendInterval(stayDuration);
        if (autoMoveOut)
        {
            // With autoMoveOut, the caller's callback is withheld here and fires from PlayOutAnim
            // once the exit finishes.
            dotweenSeq.OnComplete(() =>
                {
                    PlayOutAnim(null);
                });
        }
        else if (onComplete != null)
        {
            dotweenSeq.OnComplete(() =>
            {
                onComplete();
            });
        }
    }

    /// <summary>
    /// 播放出场动画
    /// </summary>
    public void PlayOutAnim(Action outAnimComplete)
    {
        // Makes repeated calls harmless; Opening's HideCharacters relies on this for characters
        // that already left.
        if (isPlayingOutAnim)
        {
            return;
        }
        isPlayingOutAnim = true;
        DOTween.Sequence()
            .Append(rectTransform
                .DOAnchorPosX(movePosX, moveDuration)
                .SetEase(Ease.InBack))
            .OnComplete(() =>
            {
                Destroy(gameObject);
                // 自动退场
                if (autoMoveOut && onComplete != null)
                {
                    onComplete();
                }
                if (outAnimComplete != null)
                {
                    outAnimComplete();
                }
            });
    }
}

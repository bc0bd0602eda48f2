/*
 * Animates one clue image on the opening screen. Start hides the image, pre-rotates Rotate clues
 * by 120°, schedules PlayInAnim after showDelay and listens for OpeningOutEvent. PlayInAnim runs
 * one of four entrances: scale pulse, shake, both combined (each looping forever), or a rotate
 * entrance. For the rotate entrance, Update spins the image each frame until the accumulated angle
 * reaches finalAngle. When the opening ends, the image fades out after 1.2 s and, if isWithOutAnim
 * is set, slides off to the left.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class OpeningClues : MonoBehaviour
{
    public float showDelay = 3f;
    public OpeningClueAnim anim;
    public bool isWithOutAnim;
    public float autoFadeDelay;

    private Image image;
    private RectTransform rectTransform;
    private float initPosY;

    /// <summary>
    /// In degrees per second: after the 120° pre-rotation, the remaining 240° takes about 0.27 s.
    /// </summary>
    private float rotateSpeed = 900;
    private float rotatedAngle;
    /// <summary>
    /// -1 means not started, 0 means spinning and 2 means finished; no other value is used.
    /// </summary>
    private int rotationState = -1;
    private float finalAngle = 360;

    private bool isPlayingOutAnim;

    private void Start()
    {
        image = GetComponent<Image>();
        UnityUtil.SetAlpha(image, 0);
        rectTransform = GetComponent<RectTransform>();
        initPosY = rectTransform.anchoredPosition.y;
        if (anim == OpeningClueAnim.Rotate)
        {
            rectTransform.Rotate(0, 0, 120);
            rotatedAngle += 120;
        }
        Timer.Schedule(showDelay, PlayInAnim, this);
        GameEvents.OpeningOutEvent.AddListener(OnOpeningOut);
    }

    private void Update()
    {
        if (rotationState == 2)
        {
            return;
        }
        if (rotationState == 0)
        {
            var toAdd = rotateSpeed * Time.deltaTime;
            rectTransform.Rotate(0, 0, toAdd);
            rotatedAngle += toAdd;
        }

        // Also checked while the state is -1, but the angle is at most 120 then. The final frame
        // can overshoot 360 by up to one frame's step.
        if (rotatedAngle >= finalAngle)
        {
            rotationState = 2;
        }
    }

    void OnDestroy()
    {
        GameEvents.OpeningOutEvent.RemoveListener(OnOpeningOut);
    }

    public void PlayInAnim()
    {
        if (anim == OpeningClueAnim.Rotate)
        {
            rotationState = 0;
        }
        switch (anim)
        {
            case OpeningClueAnim.Scale:
                AnimScale();
                break;
            case OpeningClueAnim.Shake:
                AnimShake();
                break;
            case OpeningClueAnim.Scale_Shake:
                AnimScaleAndShake();
                break;
            case OpeningClueAnim.Rotate:
                AnimRotate();
                break;
        }
    }

    private void OnOpeningOut()
    {
        DOTween.Sequence()
               .AppendInterval(1.2f)
               .Append(image.DOFade(0, .25f));
        OutAnim();
    }

    private void AnimScale()
    {
        // Only the Scale entrance schedules an automatic fade-out after fading in.
        image.DOFade(1, .3f)
            .OnComplete(FadeOutAuto);

        DOTween.Sequence()
            .Append(rectTransform.DOScale(1.2f, .35f))
            .Append(rectTransform.DOScale(1f, .35f))
            .SetLoops(-1);
    }

    private void AnimShake()
    {
        image.DOFade(1, .3f);

        DOTween.Sequence()
            .Join(rectTransform.DOShakeAnchorPos(1, 18, 60, 90, false, true))
            .SetLoops(-1);
    }

    private void AnimScaleAndShake()
    {
        image.DOFade(1, .3f);

        DOTween.Sequence()
            .Append(rectTransform.DOScale(1.2f, .35f))
            .Join(rectTransform.DOShakeAnchorPos(1, 18, 60, 90, false, true))
            .Append(rectTransform.DOScale(1f, .35f))
            .SetLoops(-1);
    }

    private void AnimRotate()
    {
        // Starts at 3.5× scale and shrinks to 1 in 0.15 s while fading in, at the same time as the
        // spin driven by Update.
        transform.localScale = Vector3.one * 3.5f;

        DOTween.Sequence()
            .Append(image.DOFade(1, .25f).SetEase(Ease.OutCirc))
            .Join(rectTransform.DOScale(1, .15f).SetEase(Ease.OutCirc))
            .AppendInterval(UnityEngine.Random.Range(0, .15f))
            .OnComplete(() =>
            {
            });
    }

    private void OutAnim()
    {
        if (isPlayingOutAnim || !isWithOutAnim)
        {
            return;
        }
        isPlayingOutAnim = true;
        DOTween.Sequence()
            .AppendInterval(UnityEngine.Random.Range(0,.5f))
            .Append(rectTransform.DOAnchorPosX(-(Screen.width + rectTransform.rect.width), .3f).SetEase(Ease.InBack));

    }

    private void FadeOutAuto()
    {
        // A delay of zero or less keeps the clue visible.
        if (autoFadeDelay > 0)
        {
            Timer.Schedule(autoFadeDelay, () =>
            {
                image.DOFade(0, .3f);
            }, this);
        }
    }

}

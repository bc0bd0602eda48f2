/*
 * Drives one speaking character in a story scene. It starts small and off to one side, and on the
 * first Show it slides and grows into place. Each later Show asks its StoryDialog for the next
 * line and crossfades to the face for that line's index. When the dialog reports no line left, the
 * caller's callback runs. Hide then closes the dialog, slides the character back out and destroys
 * it before calling back.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StoryCharacter : Storyboard
{
    /// <summary>
    /// Public and static so StorySnippets can pan the scene background over the same time as the
    /// character's slide.
    /// </summary>
    public static float CHARACTER_ANIM_MOVE_DURATION = 0.3f;

    public RawImage faceImg1;
    public RawImage faceImg2;

    /// <summary>
    /// Indexed by dialog line, so entry i is the face for line i; a null entry or a line past the
    /// end leaves the current face.
    /// </summary>
    public Sprite[] facesSprites;
    public CharacterMood[] moods;

    public StoryDialog storyDialog;

    public CharacterMoveDirection moveDirection;

    private RawImage characterBgImg;
    private RectTransform rectTransform;

    private float initPosX;
    private float movePosX;
    private float moveScale = 0.35f;

    private bool hasShownCharacter;
    private bool isPlayingOutAnim;

    void Awake()
    {
        characterBgImg = GetComponent<RawImage>();

        rectTransform = GetComponent<RectTransform>();
    }

    void Start()
    {
        initPosX = rectTransform.anchoredPosition.x;
        // The offset is half the screen width plus half the character's width. For example, a
        // screen 1080 wide and a rect 400 wide give 540 + 200 = 740, so a LeftToRight character
        // laid out at x 100 starts and exits at -640.
        movePosX = Screen.width / 2f + rectTransform.rect.width / 2;
        if (moveDirection == CharacterMoveDirection.LeftToRight)
        {
            movePosX = initPosX - movePosX;
        }
        else
        {
            movePosX = initPosX + movePosX;
        }

        rectTransform.anchoredPosition = new Vector2(movePosX, rectTransform.anchoredPosition.y);
        rectTransform.localScale = new Vector2(moveScale, moveScale);

        // Both faces stay active and visibility is carried by alpha alone, with faceImg1 shown
        // first; ChangeFace relies on this to tell which one is visible.
        faceImg1.gameObject.SetActive(true);
        faceImg2.gameObject.SetActive(true);

        UnityUtil.SetAlpha(faceImg1, 1f);
        UnityUtil.SetAlpha(faceImg2, 0f);
    }

    public override void Show(System.Action onComplete = null)
    {
        base.Show(onComplete);
        // On every Show after the first this callback runs at once, so each call advances one
        // dialog line. onComplete fires only when Play reports no line left, and the index passed
        // on is then the line count.
        PlayInAnim(() =>
        {
            bool result;
            int curLine;
            storyDialog.Play(out result, out curLine);

            ChangeFace(curLine);
            ChangeBg(curLine);

            if (result == false)
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            }
        });
    }

    public override void Hide(System.Action onComplete = null)
    {
        base.Hide(onComplete);
        PlayOutAnim(() =>
        {
            onComplete?.Invoke();
        });
    }

    private void PlayInAnim(System.Action onComplete)
    {
        if (hasShownCharacter)
        {
            onComplete();
            return;
        }

        hasShownCharacter = true;

        var sequence = DOTween.Sequence()
                .Append(rectTransform.DOAnchorPosX(initPosX, CHARACTER_ANIM_MOVE_DURATION).SetEase(Ease.Linear))
                .Join(rectTransform.DOScale(1f, CHARACTER_ANIM_MOVE_DURATION).SetEase(Ease.Linear))
                .AppendInterval(0.2f);

        sequence.OnComplete(() =>
        {
            onComplete();
        });
    }

    /// <summary>
    /// Guarded so several Hide calls start only one exit. The dialog closes first, then the
    /// character slides back to movePosX while shrinking to moveScale, and the object is destroyed
    /// before outAnimComplete runs.
    /// </summary>
    private void PlayOutAnim(System.Action outAnimComplete)
    {
        if (isPlayingOutAnim)
        {
            return;
        }

        isPlayingOutAnim = true;

        storyDialog.Close(() =>
        {
            var sequence = DOTween.Sequence()
                    .Append(rectTransform.DOAnchorPosX(movePosX, CHARACTER_ANIM_MOVE_DURATION).SetEase(Ease.Linear))
                    .Join(rectTransform.DOScale(moveScale, CHARACTER_ANIM_MOVE_DURATION).SetEase(Ease.Linear));
            sequence.OnComplete(() =>
            {
                Destroy(gameObject);
                if (outAnimComplete != null)
                {
                    outAnimComplete();
                }
            });
        });
    }

    public CharacterMoveDirection GetMoveDirection()
    {
        return moveDirection;
    }

    private void ChangeFace(int currentLine)
    {
        if (facesSprites != null && facesSprites.Length > 0 && currentLine < facesSprites.Length)
        {
            if (facesSprites[currentLine] == null)
            {
                return;
            }

            RawImage hide;
            RawImage show;
            // The visible image is the one at full alpha. The hidden one gets the new texture, and
            // after a 0.4 s pause the two fade across over 0.35 s.
            if (faceImg1.color.a == 1.0f)
            {
                hide = faceImg1;
                show = faceImg2;
            }
            else
            {
                hide = faceImg2;
                show = faceImg1;
            }

            show.texture = facesSprites[currentLine].texture;
            DOTween.Sequence()
                .AppendInterval(.4f)
                .Append(hide.DOFade(0f, 0.35f))
                .Join(show.DOFade(1f, 0.35f));

        }
    }

    private void ChangeBg(int currentLine)
    {
        if (moods != null && moods.Length > 0 && currentLine < moods.Length)
        {
            switch (moods[currentLine])
            {
                case CharacterMood.Normal:
                    break;
                case CharacterMood.Depression:
                    break;
            }
        }
    }
}

/*
 * Runs a single-answer picture round: a story image is shown first, then SwitchToQuestion fades it
 * out, plays a ready prompt and fades in the answer image. There, the first tap that hits the
 * required answer box wins and the first that hits any other box loses. Taps are turned into
 * centre-based answer-image coordinates and tested against the boxes from SetAnswers. Zoom, pivot,
 * scale and anchor changes act on the story image, some through calls and some through GameEvents
 * listeners that Start adds and OnDestroy removes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;
using DG.Tweening;

public class NewModePictureArea : LevelArea, IPointerClickHandler {

    [SerializeField] public RectTransform storyTransform;
    [SerializeField] public RectTransform answerTransform;
    [SerializeField] public GameObject correctMarkPrefab;
    [SerializeField] public GameObject wrongMarkPrefab;
    [SerializeField] public GameObject magnifyingGuidePrefab;

    float zoomSpeed = 0.001f;
    /// <summary>
    /// Zoom level as tracked by ZoomIn (sets 2) and ZoomOut (resets to 1); HandleImageScaleChange
    /// changes the transform's scale without touching this value.
    /// </summary>
    float scale = 1; // 图片缩放倍数

    /// <summary>
    /// Answer boxes in order; index i holds answer number i + 1.
    /// </summary>
    NewModePictureAnswer[] answers;
    /// <summary>
    /// 1-based number of the one answer that wins; a hit on any other box loses.
    /// </summary>
    int answerOrder;
    Camera imageCamera;

    bool isPinching;
    bool isDragging;
    bool blocksClick;
    Vector2 dragStartPos;
    HintMagnifier hintMagnifier;

    /// <summary>
    /// Set by MatchAnswer just before it raises ClickMatchedEvent, so OnAnswerMatched reports the
    /// mark's world position only for a match from this instance's own tap.
    /// </summary>
    bool isSelfClicked;
    /// <summary>
    /// Set by the first tap that hits any box, win or lose; every later tap is ignored.
    /// </summary>
    bool gameOver;

    void Awake() {
        imageCamera = Camera.main;
    }

    void Start () {
        storyTransform.gameObject.SetActive(true);
        answerTransform.gameObject.SetActive(false);
        GameEvents.ClickMatchedEvent.AddListener(OnAnswerMatched);

        GameEvents.ImagePivotEvent.AddListener(HandleImagePivotChange);
        GameEvents.ImageScaleEvent.AddListener(HandleImageScaleChange);
        GameEvents.ImageAnchorEvent.AddListener(HandleImageAnchorChange);

        // With no Animator anywhere under the story image, a magnifying guide is added as its
        // child.
        var animator = storyTransform.gameObject.GetComponentInChildren<Animator>();
        if (null == animator) {
            Instantiate(magnifyingGuidePrefab, storyTransform.transform);
        }
    }
    /// <summary>
    /// Story-to-answer transition; killed before a restart and in OnDestroy, with Kill(false)
    /// stopping it without jumping to its end.
    /// </summary>
    Sequence storySeq;

    void OnDestroy() {
        if (storySeq != null) {
            storySeq.Kill(false);
        }
        GameEvents.ClickMatchedEvent.RemoveListener(OnAnswerMatched);

        GameEvents.ImagePivotEvent.RemoveListener(HandleImagePivotChange);
        GameEvents.ImageScaleEvent.RemoveListener(HandleImageScaleChange);
        GameEvents.ImageAnchorEvent.RemoveListener(HandleImageAnchorChange);
    }

    public void BlockClick(bool isBlock) {
        blocksClick = isBlock;
    }

    /// 限制图片拖动到边界外
    void LimitToBoundary() {
        Vector2 pivot = storyTransform.pivot;
        Vector2 targetPos = storyTransform.anchoredPosition;
        float targetScale = storyTransform.localScale.x;
        storyTransform.anchoredPosition = AdjustImageAnchorPosition(targetPos, targetScale, pivot);
    }

    /// <summary>
    /// Clamps a proposed anchoredPosition so the scaled image keeps covering a frame the size of
    /// its unscaled rect centred on the anchor; point is the image's lower-left corner measured
    /// from that frame's lower-left corner. Example: width 100, scale 2, pivot 0.5 gives deltaPoint
    /// 100; pos.x 60 gives point.x 10 &gt; 0, so pos.x becomes 100 - 50 = 50, lining up the left
    /// edges.
    /// </summary>
    private Vector2 AdjustImageAnchorPosition(Vector2 targetPos, float targetScale, Vector2 pivot)
    {
        // 图片宽度，高度
        Vector2 imageSize = storyTransform.rect.size;
        // 缩放后图片宽度，高度
        Vector2 scaledImageSize = imageSize * targetScale;
        // 图片pivot在pivot锚点的偏移
        Vector2 deltaPoint = new Vector2(pivot.x * scaledImageSize.x, pivot.y * scaledImageSize.y);
        // 转换图片位置anchoredPosition
        Vector2 pos = targetPos;
        Vector2 point = pos + imageSize / 2 - deltaPoint;

        if (point.x > 0) {
            pos.x = deltaPoint.x - imageSize.x / 2; // 贴近左边边界
        } else if (point.x + scaledImageSize.x < imageSize.x) {
            pos.x = deltaPoint.x - imageSize.x / 2 + imageSize.x - scaledImageSize.x;
        }
        if (point.y > 0) {
            pos.y = deltaPoint.y - imageSize.y / 2; // 贴近上边边界
        } else if (point.y + scaledImageSize.y < imageSize.y) {
            pos.y = deltaPoint.y - imageSize.y / 2 + imageSize.y - scaledImageSize.y;
        }
        return pos;
    }

    /// <summary>
    /// Changes the pivot without moving the image on screen by taking the pivot shift in scaled
    /// units off localPosition. Example: size 100x100, scale 2, pivot (0,0) to (0.5,0.5) gives
    /// deltaPosition (-100,-100), so localPosition rises by 100 on each axis. Only localScale.x is
    /// used, for both axes.
    /// </summary>
    static void SetPivot(RectTransform rectTransform, Vector2 pivot)
    {
        if (rectTransform == null) return;

        var size = rectTransform.rect.size;
        var deltaPivot = rectTransform.pivot - pivot;
        var deltaPosition = new Vector3(deltaPivot.x * size.x, deltaPivot.y * size.y) * rectTransform.localScale.x;
        rectTransform.pivot = pivot;
        rectTransform.localPosition -= deltaPosition;
    }

    void OnAnswerMatched(int answerOrder) {
        HideHintMagnifier();

        // answerOrder is 1-based, hence the -1; the mark is parented to the answer image at the
        // box's stored position.
        var relativePosition = answers[answerOrder - 1].Position;
        GameObject markGo = Instantiate(correctMarkPrefab, answerTransform.transform);
        markGo.GetComponent<RectTransform>().anchoredPosition = relativePosition;

        if (isSelfClicked) {
            isSelfClicked = false;
            GameEvents.ClickMatchedPositionEvent.Invoke(new AnswerPosition(markGo.transform.position, answerOrder));
        }
    }

    void HandleImagePivotChange(Vector2 pivot) {
        SetPivot(storyTransform, pivot);
    }

    void HandleImageScaleChange(float scale) {
        storyTransform.localScale = scale * Vector3.one;
    }

    /// <summary>
    /// Unlike the pivot and scale handlers, this one clamps the new position to the frame.
    /// </summary>
    void HandleImageAnchorChange(Vector2 anchorPos) {
        storyTransform.anchoredPosition = anchorPos;
        LimitToBoundary();
    }

    public void SetAnswers(int levelId, NewModePictureAnswer[] answers, int answerOrder) {
        this.answers = answers;
        this.answerOrder = answerOrder;
    }

    /// <summary>
    /// Story fades out over 1 s; then it is hidden, the answer image is set to alpha 0 so its fade
    /// starts from transparent, and ReadyGo is spawned; after 3 s the answer image is activated and
    /// ReadyGo destroyed; then the answer fades in over 1 s. With neither CanvasGroup nor Image the
    /// fades are skipped but the wait and callbacks still run.
    /// </summary>
    public void SwitchToQuestion () {
        if (storySeq != null) {
            storySeq.Kill(false);
        }
        CanvasGroup storyGroup = storyTransform.GetComponent<CanvasGroup>();
        CanvasGroup answerGroup = answerTransform.GetComponent<CanvasGroup>();
        Image storyImage = storyTransform.GetComponent<Image>();
        Image answerImage = answerTransform.GetComponent<Image>();
        GameObject readyGo = null;

        storySeq = DOTween.Sequence();
        // 故事图片淡出
        if (storyGroup != null) {
            storySeq.Append(storyGroup.DOFade(0, 1));
        } else if (storyImage != null) {
            storySeq.Append(storyImage.DOFade(0, 1));
        }

        storySeq.AppendCallback(() => {
            // 设置糖画透明度为0
            storyTransform.gameObject.SetActive(false);
            if (answerGroup != null) {
                answerGroup.alpha = 0;
            } else if (answerImage != null) {
                answerImage.SetAlpha(0);
            }

            var readyGoPrefab = Resources.Load<GameObject>("Prefabs/ReadyGo/ReadyGo");
            readyGo = GameObject.Instantiate(readyGoPrefab, transform);
        });
        storySeq.AppendInterval(3f);
        storySeq.AppendCallback(() => {
            answerTransform.gameObject.SetActive(true);

            if (readyGo) {
                GameObject.Destroy(readyGo);
                readyGo = null;
            }
        });
        // 糖画图片淡入
        if (answerGroup != null) {
            storySeq.Append(answerGroup.DOFade(1, 1));
        } else if (answerImage != null) {
            storySeq.Append(answerImage.DOFade(1, 1));
        }
    }

    /// <summary>
    /// Keeps the magnifier so HideHintMagnifier, called on every match, can destroy it.
    /// </summary>
    public HintMagnifier ShowHint(Vector2 hintPosition) {
        hintMagnifier = HintMagnifier.Zoom(storyTransform.transform, hintPosition, false);
        return hintMagnifier;
    }

    public void ZoomOut() {
        // The pivot is recentred on every call, but the tween back to the centre and scale 1 runs
        // only when ZoomIn left scale above 1.
        SetPivot(storyTransform, new Vector2(.5f, .5f));
        if (scale > 1) {
            storyTransform.DOAnchorPos(Vector2.zero, .4f);
            storyTransform.DOScale(Vector3.one, .4f);
            scale = 1;
        }
    }

    /// <summary>
    /// Zooms to 2x so that position, a point relative to the image centre, moves to the centre,
    /// subject to the clamp; position (40,10) gives targetPos (-80,-20) before clamping. It returns
    /// that point's world position after the tween by briefly applying the final scale and
    /// targetPos + position * scale, reading position, and restoring the old values before the 0.5
    /// s tweens start.
    /// </summary>
    public Vector3 ZoomIn(Vector2 position) {
        var pivot = new Vector2(.5f, .5f);
        SetPivot(storyTransform, pivot);

        scale = 2f;
        var targetPos = position * -scale;
        targetPos = AdjustImageAnchorPosition(targetPos, scale, pivot);

        var oldScale = storyTransform.localScale;
        var oldAnchorPos = storyTransform.anchoredPosition;
        storyTransform.localScale = scale * Vector3.one;
        storyTransform.anchoredPosition = targetPos + (position * scale);
        var result = storyTransform.position;

        storyTransform.localScale = oldScale;
        storyTransform.anchoredPosition = oldAnchorPos;

        float duration = .5f;
        storyTransform.DOScale(scale * Vector3.one, duration);
        storyTransform.DOAnchorPos(targetPos, duration);

        return result;
    }

    /// <summary>
    /// Taps are dropped while dragging, blocked or pinching, before the answer image is shown, and
    /// once the round is decided.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData) {
        if (isDragging || blocksClick) {
            return;
        }
        if (isPinching || eventData.dragging) {
            return;
        }
        // 在两个距离超过20时，说明可能在拖动
        if ((eventData.position - eventData.pressPosition).magnitude > 20) {
            return;
        }
        if (!answerTransform.gameObject.activeSelf) {
            return;
        }
        if (gameOver) {
            return;
        }
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(answerTransform, eventData.position, imageCamera, out localPoint);
        // 转换原始图片左下角原点坐标系的坐标
        Vector2 pivot = answerTransform.pivot - Vector2.one / 2;
        Vector2 imageSize = answerTransform.rect.size;
        localPoint += new Vector2(pivot.x * imageSize.x, pivot.y * imageSize.y);

        NewModeMatchResult result = MatchAnswer(localPoint);
        // OutOfBounds, a tap on no box, falls through both branches and leaves the round open.
        if (result == NewModeMatchResult.Correct) {
            gameOver = true;
            GameEvents.GameWinEvent.Invoke();
        } else if (result == NewModeMatchResult.Wrong) {
            GameObject markGo = Instantiate(wrongMarkPrefab, answerTransform.transform);
            markGo.GetComponent<RectTransform>().anchoredPosition = localPoint;

            gameOver = true;
            GameEvents.GameFailEvent.Invoke();
        }
    }

    /// <summary>
    /// Tests boxes in index order and stops at the first hit; bounds are strict, so a tap exactly
    /// on an edge misses. Example: Position (50,20) with a 40x30 rect covers x 30..70 and y 5..35,
    /// so (60,10) hits.
    /// </summary>
    NewModeMatchResult MatchAnswer(Vector2 position) {
        NewModeMatchResult result = NewModeMatchResult.OutOfBounds;
        for (int i = 0; i < answers.Length; i++) {
            var answer = answers[i];
            var rect = answer.RrectTransform.rect;
            float left = answer.Position.x - rect.width / 2;
            float right = answer.Position.x + rect.width / 2;
            float top = answer.Position.y + rect.height / 2;
            float bottom = answer.Position.y - rect.height / 2;

            if (position.x > left && position.x < right && position.y > bottom && position.y < top) {
                var answerOrder = i + 1;
                if (answerOrder == this.answerOrder) {
                    isSelfClicked = true;
                    GameEvents.ClickMatchedEvent.Invoke(answerOrder);
                    result = NewModeMatchResult.Correct;
                } else {
                    result = NewModeMatchResult.Wrong;
                }
                break;
            }
        }
        return result;
    }

    public void HideHintMagnifier() {
        if (hintMagnifier != null) {
            Destroy(hintMagnifier.gameObject);
            hintMagnifier = null;
        }
    }

    void AddEffects(Transform parentTransform) {
        var correctPrefab = Resources.Load<GameObject>("Prefabs/CorrectParticle");
        Instantiate(correctPrefab, parentTransform);
    }
}

/// <summary>
/// Holds one answer's rect and a snapshot of its anchoredPosition taken at construction; later
/// moves of the rect do not change Position.
/// </summary>
public class NewModePictureAnswer {
    public Vector2 Position { get; private set; }
    public RectTransform RrectTransform { get; private set; }
    public bool Matched { get; set; }

    public NewModePictureAnswer(RectTransform rectTransform) {
        RrectTransform = rectTransform;
        Position = rectTransform.anchoredPosition;
        Matched = false;
    }
}

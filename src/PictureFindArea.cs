/*
 * Runs a find-all-answers round on one image: each tap is turned into centre-based image
 * coordinates and tested against the answer boxes from SetAnswers. Hitting an unfound box marks it
 * Matched and raises ClickMatchedEvent, whose listener here places the correct mark; when every
 * box is Matched, GameWinEvent fires. A tap on no box leaves a wrong mark and plays the wrong
 * sound without ending the round, and a tap on an already found box does nothing. Pivot, scale and
 * anchor changes arrive through GameEvents listeners added in Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;

public class PictureFindArea : LevelArea, IPointerClickHandler {

    [SerializeField] public Image rawImage;
    [SerializeField] public GameObject correctMarkPrefab;
    [SerializeField] public GameObject wrongMarkPrefab;

    float zoomSpeed = 0.001f;
    float scale = 1; // 图片缩放倍数

    /// <summary>
    /// Index i holds answer number i + 1; the Matched flag on each entry is the round's progress.
    /// </summary>
    NewModePictureAnswer[] answers;
    Camera imageCamera;

    bool isPinching;
    bool isDragging;
    bool blocksClick;
    Vector2 dragStartPos;
    HintMagnifier hintMagnifier;

    /// <summary>
    /// Set right before ClickMatchedEvent so OnAnswerMatched reports the mark's world position only
    /// for a match from this instance's own tap.
    /// </summary>
    bool isSelfClicked;

    void Awake() {
        imageCamera = Camera.main;
    }

    void Start () {
        GameEvents.ClickMatchedEvent.AddListener(OnAnswerMatched);

        GameEvents.ImagePivotEvent.AddListener(HandleImagePivotChange);
        GameEvents.ImageScaleEvent.AddListener(HandleImageScaleChange);
        GameEvents.ImageAnchorEvent.AddListener(HandleImageAnchorChange);
    }

    void OnDestroy() {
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
        Vector2 pivot = rawImage.rectTransform.pivot;
        Vector2 targetPos = rawImage.rectTransform.anchoredPosition;
        float targetScale = rawImage.rectTransform.localScale.x;
        rawImage.rectTransform.anchoredPosition = AdjustImageAnchorPosition(targetPos, targetScale, pivot);
    }

    /// <summary>
    /// Same clamp as in NewModePictureArea, applied to rawImage: the scaled image must keep
    /// covering its unscaled rect centred on the anchor, so an edge that would open a gap is
    /// snapped back to the frame's edge.
    /// </summary>
    private Vector2 AdjustImageAnchorPosition(Vector2 targetPos, float targetScale, Vector2 pivot)
    {
        // 图片宽度，高度
        Vector2 imageSize = rawImage.rectTransform.rect.size;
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
    /// Repositions after a pivot change so the image stays put on screen; only localScale.x is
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

        // answerOrder is 1-based; the mark goes under rawImage at the answer's stored position.
        var relativePosition = answers[answerOrder - 1].Position;
        GameObject markGo = Instantiate(correctMarkPrefab, rawImage.transform);
        markGo.GetComponent<RectTransform>().anchoredPosition = relativePosition;

        if (isSelfClicked) {
            isSelfClicked = false;
            GameEvents.ClickMatchedPositionEvent.Invoke(new AnswerPosition(markGo.transform.position, answerOrder));
        }
    }

    void HandleImagePivotChange(Vector2 pivot) {
        SetPivot(rawImage.rectTransform, pivot);
    }

    void HandleImageScaleChange(float scale) {
        rawImage.rectTransform.localScale = scale * Vector3.one;
    }

    /// <summary>
    /// Only anchor changes are clamped; pivot and scale changes are applied as given.
    /// </summary>
    void HandleImageAnchorChange(Vector2 anchorPos) {
        rawImage.rectTransform.anchoredPosition = anchorPos;
        LimitToBoundary();
    }

    public void SetAnswers(int levelId, NewModePictureAnswer[] answers) {
        this.answers = answers;
    }

    public HintMagnifier ShowHint(Vector2 hintPosition) {
        hintMagnifier = HintMagnifier.Zoom(rawImage.transform, hintPosition, false);
        return hintMagnifier;
    }

    /// <summary>
    /// Uses the same drag filters and pivot-to-centre conversion as NewModePictureArea.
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
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rawImage.rectTransform, eventData.position, imageCamera, out localPoint);
        // 转换原始图片左下角原点坐标系的坐标
        Vector2 pivot = rawImage.rectTransform.pivot - Vector2.one / 2;
        Vector2 imageSize = rawImage.rectTransform.rect.size;
        localPoint += new Vector2(pivot.x * imageSize.x, pivot.y * imageSize.y);

        MatchResult result = MatchAnswer(localPoint);
        if (result == MatchResult.Correct) {
            // CheckIfWin runs only after a new find, so the win event fires on the tap that finds
            // the last box and not again.
            CheckIfWin();
        } else if (result == MatchResult.Wrong) {
            GameObject markGo = Instantiate(wrongMarkPrefab, rawImage.transform);
            markGo.GetComponent<RectTransform>().anchoredPosition = localPoint;
            SoundManager.WrongSound();
        }
    }

    /// <summary>
    /// Starts as Wrong, so a tap on no box counts as a miss. A hit on an already found box sets
    /// AlreadyMatched but keeps searching, so where boxes overlap a later unfound box can still be
    /// claimed; only a new find stops the loop.
    /// </summary>
    MatchResult MatchAnswer(Vector2 position) {
        MatchResult result = MatchResult.Wrong;
        for (int i = 0; i < answers.Length; i++) {
            var answer = answers[i];
            var rect = answer.RrectTransform.rect;
            float left = answer.Position.x - rect.width / 2;
            float right = answer.Position.x + rect.width / 2;
            float top = answer.Position.y + rect.height / 2;
            float bottom = answer.Position.y - rect.height / 2;

            if (position.x > left && position.x < right && position.y > bottom && position.y < top) {
                if (answer.Matched) {
                    result = MatchResult.AlreadyMatched;
                } else {
                    answer.Matched = true;
                    var answerOrder = i + 1;
                    isSelfClicked = true;
                    GameEvents.ClickMatchedEvent.Invoke(answerOrder);
                    result = MatchResult.Correct;
                    break;
                }
            }
        }
        return result;
    }

    void CheckIfWin() {
        // All is true for an empty array, but this runs only after a Correct match, which needs at
        // least one answer.
        if (answers.All(x => x.Matched)) {
            GameEvents.GameWinEvent.Invoke();
        }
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

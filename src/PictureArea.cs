/*
 * Turns touches on the puzzle picture into drag, pinch-zoom and tap actions, and checks each tap
 * against the answer positions. Pinch changes are not applied directly: they are raised as pivot,
 * scale and anchor events, and this area's own handlers apply them, so every view change goes
 * through the same path. A correct tap marks its answer, raises ClickMatchedEvent and runs the win
 * check. The handler for that event places the correct mark and, when the match came from a tap
 * here, reports where the mark sits. SetAnswers must run before any tap, because matching, marking
 * and the win check all read the answers array it stores.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;
using System.Linq;

public class PictureArea : MonoBehaviour, IPointerClickHandler
{
    public RawImage rawImage;
    public Image correctMarkPrefab;
    public Image wrongMarkPrefab;
    public DiffItem[] diffItems;
    /// <summary>
    /// Answer positions are measured from the image centre in the image's own units, the same space
    /// OnPointerClick converts taps into.
    /// </summary>
    protected PictureAnswer[] answers;

    private Camera imageCamera;
    /// <summary>
    /// These record which gesture began in an earlier frame, so Update runs the start step once and
    /// the continue step on later frames.
    /// </summary>
    private bool isPinching, isDragging;
    /// <summary>
    /// Set once a gesture has moved enough to count; OnPointerClick only checks it while a drag is
    /// active.
    /// </summary>
    private bool blocksClick;
    /// <summary>
    /// Freezing stops taps from being judged; dragging and pinching still work.
    /// </summary>
    private bool isFreeze;
    private Vector2 dragStartPos;
    /// <summary>
    /// Scale change per pixel of change in finger distance, so spreading the fingers 200 px further
    /// apart adds 0.2 to the scale.
    /// </summary>
    private float zoomSpeed = 0.001f;
    /// <summary>
    /// OnPinch keeps this between 1 and 2; ZoomIn sets it to 2 and ZoomOut resets it to 1.
    /// </summary>
    private float scale = 1f;
    private HintMagnifier hintMagnifier;
    /// <summary>
    /// Set by MatchAnswer before it raises ClickMatchedEvent, so OnAnswerMatched can tell a tap
    /// made here from a match raised elsewhere.
    /// </summary>
    private bool isSelfClicked = false;

    private List<GameObject> corrects;

    private void Awake()
    {
        // The cached camera is used for every screen-to-local conversion below.
        imageCamera = Camera.main;
        corrects = new List<GameObject>();
    }

    void Start()
    {
        // These listeners are removed in OnDestroy so the events don't call back into a destroyed
        // area.
        GameEvents.ClickMatchedEvent.AddListener(OnAnswerMatched);
        GameEvents.ImagePivotEvent.AddListener(HandleImagePivotChange);
        GameEvents.ImageScaleEvent.AddListener(HandleImageScaleChange);
        GameEvents.ImageAnchorEvent.AddListener(HandleImageAnchorChange);
    }

    void OnDestroy()
    {
        GameEvents.ClickMatchedEvent.RemoveListener(OnAnswerMatched);
        GameEvents.ImagePivotEvent.RemoveListener(HandleImagePivotChange);
        GameEvents.ImageScaleEvent.RemoveListener(HandleImageScaleChange);
        GameEvents.ImageAnchorEvent.RemoveListener(HandleImageAnchorChange);
    }

    /// <summary>
    /// Exactly two touches pinch and exactly one drags. Any other count, including zero or three or
    /// more, ends both gestures.
    /// </summary>
    void Update()
    {
        int fingerCount = Input.touchCount;
        if (fingerCount == 2)
        {
            // Ending the drag here makes lifting one finger start a new drag from a fresh point,
            // instead of jumping by the old offset.
            isDragging = false;
            if (!isPinching)
            {
                OnPinchStart();
            }
            else if (isPinching)
            {
                OnPinch();
            }
        }
        else if (fingerCount == 1)
        {
            isPinching = false;
            if (!isDragging)
            {
                OnDragStart();
            }
            else
            {
                OnDrag();
            }
        }
        else
        {
            isPinching = false;
            isDragging = false;
        }
    }

    public void SetAreaFreeze(bool isFreeze)
    {
        this.isFreeze = isFreeze;
    }

    /// <summary>
    /// Moves the pivot to the midpoint of the two fingers so the later scaling zooms around it. For
    /// example, a 1000x800 image with pivot (0.5,0.5) and a midpoint at local (100,-200) gives
    /// pbPos (600,200) and a new pivot of (0.6,0.25).
    /// </summary>
    private void OnPinchStart()
    {
        Vector2 sp0 = Input.GetTouch(0).position;
        Vector2 sp1 = Input.GetTouch(1).position;

        // Only the first finger is tested. When it is outside the image, isPinching stays false
        // and the start step is tried again next frame.
        if (!IsScreenPointInsideImage(sp0))
        {
            return;
        }

        Vector2 spCenter = (sp0 + sp1) / 2;
        Vector2 lp;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rawImage.rectTransform, spCenter, imageCamera, out lp);

        Vector2 pbPivot = new Vector3(
            rawImage.rectTransform.pivot.x * rawImage.rectTransform.rect.size.x,
            rawImage.rectTransform.pivot.y * rawImage.rectTransform.rect.size.y
        );
        Vector2 pbPos = pbPivot + lp;
        Vector2 newPivot = new Vector2(
            pbPos.x / rawImage.rectTransform.rect.width,
            pbPos.y / rawImage.rectTransform.rect.height
        );

        // The pinch only starts when the new pivot's y lies strictly inside the image; otherwise
        // the start step repeats next frame.
        if (newPivot.y > 0f && newPivot.y < 1f)
        {
            isPinching = true;
            blocksClick = true;

            GameEvents.ImagePivotEvent.Invoke(newPivot);
        }
    }

    /// <summary>
    /// Compares the finger distance with last frame's distance, rebuilt from deltaPosition. If the
    /// previous distance was 300 and it is now 350, delta is -50 and the scale rises by 0.05.
    /// </summary>
    private void OnPinch()
    {
        var t0 = Input.GetTouch(0);
        var t1 = Input.GetTouch(1);

        Vector2 prevSp0 = t0.position - t0.deltaPosition;
        Vector2 prevSp1 = t1.position - t1.deltaPosition;
        float prevDistance = (prevSp0 - prevSp1).magnitude;
        float distance = (t0.position - t1.position).magnitude;
        float delta = prevDistance - distance;

        scale -= delta * zoomSpeed;
        scale = Mathf.Min(2f, Mathf.Max(1f, scale));

        // The average finger movement pans the image during the pinch; the anchor handler then
        // clamps the result to the boundary.
        Vector2 deltaCenter = (t0.deltaPosition + t1.deltaPosition) / 2;
        Vector2 lp;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rawImage.rectTransform, deltaCenter, imageCamera, out lp);

        GameEvents.ImageScaleEvent.Invoke(scale);
        GameEvents.ImageAnchorEvent.Invoke(rawImage.rectTransform.anchoredPosition + deltaCenter);
    }

    /// <summary>
    /// Records the grabbed point in image space and clears blocksClick, so a one-finger tap that
    /// doesn't move can still count as a click.
    /// </summary>
    private void OnDragStart()
    {
        Vector2 sp = Input.GetTouch(0).position;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rawImage.rectTransform, sp, imageCamera, out dragStartPos);
        isDragging = true;
        blocksClick = false;
    }

    private void OnDrag()
    {
        var t = Input.GetTouch(0);
        Vector2 pos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rawImage.rectTransform, t.position, imageCamera, out pos);
        // The grabbed point moves with the image, so this offset is measured again each frame
        // instead of adding up.
        Vector2 deltaPos = pos - dragStartPos;

        // Moving more than 10 units from the grabbed point turns the touch into a drag, and the
        // later click is then ignored.
        if (deltaPos.magnitude > 10f)
        {
            blocksClick = true;
        }

        this.rawImage.rectTransform.anchoredPosition += deltaPos;
        LimitToBoundary();
    }

    /// <summary>
    /// The local point is relative to the pivot. Adding pivot times size makes it relative to the
    /// bottom-left corner, and it is then compared with the size; points exactly on an edge count
    /// as outside.
    /// </summary>
    private bool IsScreenPointInsideImage(Vector2 screenPoint)
    {
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rawImage.rectTransform, screenPoint, imageCamera, out localPoint);
        Vector2 rectSize = rawImage.rectTransform.rect.size;
        Vector2 pivotBase = new Vector3(
            rawImage.rectTransform.pivot.x * rectSize.x,
            rawImage.rectTransform.pivot.y * rectSize.y
        );
        Vector2 pbPos = pivotBase + localPoint;
        return pbPos.x > 0 && pbPos.x < rectSize.x && pbPos.y > 0 && pbPos.y < rectSize.y;
    }

    private void LimitToBoundary()
    {
        var pivot = this.rawImage.rectTransform.pivot;
        var currPos = this.rawImage.rectTransform.anchoredPosition;
        var currScale = this.rawImage.rectTransform.localScale.x;

        this.rawImage.rectTransform.anchoredPosition = AdjustImageAnchorPosition(currPos, currScale, pivot);
    }

    /// <summary>
    /// Clamps a position so the image, scaled, still covers its unscaled frame with no gap. The
    /// anchored position is treated as measured from the frame centre. For a frame 1000 wide, scale
    /// 2 and pivot 0.5, x is kept within -500 to 500, so 600 becomes 500. At scale 1 the image is
    /// pinned at 0.
    /// </summary>
    private Vector2 AdjustImageAnchorPosition(Vector2 targetPos, float targetScale, Vector2 pivot)
    {
        var imageSize = rawImage.rectTransform.rect.size;
        var targetSize = imageSize * targetScale;
        var targetPivotBase = new Vector2(pivot.x * targetSize.x, pivot.y * targetSize.y);

        var newPos = targetPos;
        // This is the bottom-left corner of the scaled image, relative to the bottom-left of the
        // frame.
        var targetPivotPos = newPos + imageSize / 2 - targetPivotBase;

        if (targetPivotPos.x > 0)
        {
            newPos.x = targetPivotBase.x - imageSize.x / 2;
        }
        else if (targetPivotPos.x + targetSize.x < imageSize.x)
        {
            newPos.x = targetPivotBase.x - imageSize.x / 2 + imageSize.x - targetSize.x;
        }

        if (targetPivotPos.y > 0)
        {
            newPos.y = targetPivotBase.y - imageSize.y / 2;
        }
        else if (targetPivotPos.y + targetSize.y < imageSize.y)
        {
            newPos.y = targetPivotBase.y - imageSize.y / 2 + imageSize.y - targetSize.y;
        }
        return newPos;
    }

    /// <summary>
    /// Changes the pivot without moving the image on screen, by shifting localPosition by the pivot
    /// change times size and scale. With size 1000, scale 2 and a pivot going from 0.5 to 0.6,
    /// localPosition rises by 200. Only localScale.x is read; this class only ever sets a uniform
    /// scale.
    /// </summary>
    private static void SetPivot(RectTransform rectTransform, Vector2 pivot)
    {
        if (rectTransform == null) return;

        var size = rectTransform.rect.size;
        var deltaPivot = rectTransform.pivot - pivot;
        var deltaPosition = new Vector3(deltaPivot.x * size.x, deltaPivot.y * size.y) * rectTransform.localScale.x;

        rectTransform.pivot = pivot;
        rectTransform.localPosition -= deltaPosition;
    }

    /// <summary>
    /// answerOrder counts from 1. Matched is set here as well because the event may come from a
    /// source other than MatchAnswer.
    /// </summary>
    private void OnAnswerMatched(int answerOrder)
    {
        HideHintMagnifier();

        var pa = answers[answerOrder - 1];
        pa.Matched = true;
        Vector2 position = pa.Position;

        GameObject go = CreateCorrectMark(position);
        corrects.Add(go.gameObject);

        if(isSelfClicked)
        {
            isSelfClicked = false;
            GameEvents.ClickMatchedPositionEvent.Invoke(new AnswerPosition(go.transform.position, answerOrder));
        }
    }

    /// <summary>
    /// The mark is a child of the raw image, so it pans and zooms with the picture.
    /// </summary>
    protected virtual GameObject CreateCorrectMark(Vector2 position)
    {
        var mark = Instantiate(correctMarkPrefab, rawImage.transform);
        mark.rectTransform.anchoredPosition = position;
        return mark.gameObject;
    }

    private void HandleImagePivotChange(Vector2 pivot)
    {
        SetPivot(rawImage.rectTransform, pivot);
    }

    private void HandleImageScaleChange(float scale)
    {
        rawImage.rectTransform.localScale = scale * Vector3.one;
    }

    private void HandleImageAnchorChange(Vector2 anchorPos)
    {
        rawImage.rectTransform.anchoredPosition = anchorPos;
        LimitToBoundary();
    }

    /// <summary>
    /// Bit i of random picks the variant of diffItems[i], and isDown inverts every choice. With
    /// random 5 (binary 101) and isDown false, items 0 and 2 get SetIsAnother(true) and item 1 gets
    /// false.
    /// </summary>
    public virtual void SetAnswers(int levelId, PictureAnswer[] answers, int random, bool isDown = false)
    {
        this.answers = answers;

        for (int i = 0; i < diffItems.Length; i++)
        {
            var diff = diffItems[i];
            var isOriginal = (random & (1 << i)) == 0;

            diff.SetIsAnother((isDown == isOriginal));
        }

        rawImage.texture = StoryAssetsManager.Instance.GetLevelPicture(levelId);
    }

    /// <summary>
    /// A new hint animation is loaded and created on every call; this method neither tracks nor
    /// removes it.
    /// </summary>
    public void ShowAutoHint(Vector2 hintPosition)
    {
        var original = Resources.Load<AutoHintAnim>("Prefabs/Effects/AutoHint");
        var autoHintAnim = Instantiate(original, rawImage.transform);
        var rt = autoHintAnim.GetComponent<RectTransform>();
        rt.anchoredPosition = hintPosition;
    }

    /// <summary>
    /// The magnifier is kept so that HideHintMagnifier, or the next match, can destroy it.
    /// </summary>
    public HintMagnifier ShowHint(Vector2 hintPosition, bool isOnline = false)
    {
        hintMagnifier = HintMagnifier.Zoom(rawImage.transform, hintPosition, isOnline);
        return hintMagnifier;
    }

    /// <summary>
    /// The pivot is re-centred first so the tween back to position zero at scale 1 ends centred.
    /// When the scale is already 1, no tween runs.
    /// </summary>
    public void ZoomOut()
    {
        SetPivot(rawImage.rectTransform, new Vector2(.5f, .5f));
        if (scale > 1f)
        {
            rawImage.rectTransform.DOAnchorPos(Vector2.zero, 0.4f);
            rawImage.rectTransform.DOScale(Vector3.one, 0.4f);
            scale = 1;
        }
    }

    /// <summary>
    /// Zooms to 2x so the centre-relative point moves toward the frame centre, clamped to the
    /// boundary. It returns the world position the point will reach once the tween ends.
    /// </summary>
    public Vector3 ZoomIn(Vector2 position)
    {
        var pivot = new Vector2(.5f, .5f);
        SetPivot(rawImage.rectTransform, pivot);
        scale = 2;
        Vector2 targetPos = position * -scale;
        targetPos = AdjustImageAnchorPosition(targetPos, scale, pivot);

        var originalScale = rawImage.rectTransform.localScale;
        var originalAnchoredPosition = rawImage.rectTransform.anchoredPosition;
        rawImage.rectTransform.localScale = scale * Vector3.one;
        // The final scale and position are applied for a moment to read the point's world
        // position, then restored before the tweens start from the current view.
        rawImage.rectTransform.anchoredPosition = targetPos + position * scale;
        var finalTargetPosition = rawImage.rectTransform.position;
        rawImage.rectTransform.localScale = originalScale;
        rawImage.rectTransform.anchoredPosition = originalAnchoredPosition;

        const float ZOOM_TIME = .5f;

        rawImage.rectTransform.DOScale(scale * Vector3.one, ZOOM_TIME);
        rawImage.rectTransform.DOAnchorPos(targetPos, ZOOM_TIME);

        return finalTargetPosition;
    }

    #region Handle clicking event
    /// <summary>
    /// Taps are ignored during a pinch, an active drag, a dragging event, or while frozen, and also
    /// when release is more than 20 px from press.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if ((isDragging && blocksClick)
            || isPinching || eventData.dragging || isFreeze) return;

        if ((eventData.position - eventData.pressPosition).magnitude > 20f) return;
        Vector2 position;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            rawImage.rectTransform, eventData.position, imageCamera, out position);
        var pivotOffset = rawImage.rectTransform.pivot - Vector2.one / 2;
        var size = rawImage.rectTransform.rect.size;

        // Converts the pivot-relative point to a centre-relative one. With pivot (0.6,0.25) and
        // size 1000x800, the offset is (100,-200).
        position += new Vector2(pivotOffset.x * size.x, pivotOffset.y * size.y);

        // AlreadyMatched and any other result do nothing, so tapping a found difference again is
        // neither punished nor counted.
        var matchResult = MatchAnswer(position);
        if (matchResult == MatchResult.Correct)
        {
            CheckIfWin();
        }
        else if (matchResult == MatchResult.Wrong)
        {
            var wrongMark = Instantiate(wrongMarkPrefab, rawImage.transform);
            wrongMark.rectTransform.anchoredPosition = position;
            GameEvents.ClickWrongEvent.Invoke();
        }
    }

    /// <summary>
    /// The first unmatched answer within 80 units ends the search. An already matched answer in
    /// range gives AlreadyMatched unless a later unmatched one is also in range.
    /// </summary>
    private MatchResult MatchAnswer(Vector2 position)
    {
        var result = MatchResult.Wrong;
        for (int i = 0; i < answers.Length; i++)
        {
            var answer = answers[i];
            if (Vector2.Distance(position, answer.Position) < 80)
            {
                if (answer.Matched)
                {
                    result = MatchResult.AlreadyMatched;
                }
                else
                {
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

    /// <summary>
    /// Runs only after a correct tap in this area, and wins only when every answer is matched.
    /// </summary>
    protected virtual void CheckIfWin()
    {
        if (answers.All(x => x.Matched))
        {
            GameEvents.GameWinEvent.Invoke();
        }
    }
    #endregion

    public void HideHintMagnifier()
    {
        if (hintMagnifier != null)
        {
            Destroy(hintMagnifier.gameObject);
            hintMagnifier = null;
        }
    }

    private void AddEffects(Transform parentTransform)
    {
        // 加载资源
        var original = Resources.Load<GameObject>("Prefabs/CorrectParticle");

        // 实例化对象并将其设置为parentTransform的子级
        Instantiate(original, parentTransform);
    }

    /// <summary>
    /// Returns the live list, so later marks appear in what the caller holds.
    /// </summary>
    public List<GameObject> GetCorrects()
    {
        return corrects;
    }
}

/// <summary>
/// Position is fixed once created, while Matched changes. Because this is a class, every holder of
/// the same array sees the same match state.
/// </summary>
public class PictureAnswer
{
    public PictureAnswer(Vector2 position)
    {
        this.Position = position;
        this.Matched = false;
    }

    public PictureAnswer(float x, float y)
    {
        this.Position = new Vector2(x, y);
        this.Matched = false;
    }

    public Vector2 Position { get; private set; }
    public bool Matched { get; set; }
}

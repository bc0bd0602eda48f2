/*
 * Horizontally paged carousel of hidden chapters with a dot indicator, active only when
 * UserStrategy.IsChristmasPlayTestMode returns true. Start builds one cell and one dot per chapter
 * from HideChapterManager, locks or unlocks each against LevelManager.PassedChapter, and jumps to
 * the saved page. Each drag is classed at its start by its dominant axis: horizontal drags move
 * the content and snap to a page on release, and vertical drags are passed on through onDragBegin,
 * onDrag and onDragEnd. All page changes go through DoAnchorMove, which keeps the target x in the
 * nullable x field and clamps it with LimitValue.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HideChaptersController : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    [SerializeField] private Image titleImage;

    [SerializeField] private Image dotPrefab;

    [SerializeField] private Sprite selectDot;

    [SerializeField] private Button upBtn;

    [SerializeField] private Button downBtn;

    [SerializeField] private Transform dotContainer;

    [SerializeField] private RectTransform content;

    [SerializeField] private HorizontalLayoutGroup layoutGroup;

    [SerializeField] private HideChapterCell hideChapterCell;

    [SerializeField] private ScrollRect hideChapters;
    
    public System.Action<Vector2> onDragBegin;

    public System.Action<Vector2> onDragEnd;

    public System.Action<Vector2> onDrag;
    
    /// <summary>
    /// Pointer position minus content position at drag start, so the content keeps its offset from
    /// the finger while dragging.
    /// </summary>
    private Vector2 horizontalOffect;

    /// <summary>
    /// Last pointer position during a vertical drag; OnDrag turns it into a per-event delta.
    /// </summary>
    private Vector2 verticalOffect;

    private Vector2 currentPos;

    private Sprite unSelectDot;

    private List<Image> dots;

    private DragType dragType = DragType.None;

    /// <summary>
    /// Content x when the horizontal drag started; the snap decision is measured from it, and
    /// DoAnchorMove starts from it when x is still null.
    /// </summary>
    private float beginX = 0;

    private int chapterIndex = 0;

    private bool isDrag = false;

    private RectTransform cell;

    /// <summary>
    /// Last target x of DoAnchorMove; it stays null until the first move.
    /// </summary>
    private float? x;
    
    /// <summary>
    /// Lazily caches content's first child as the page size reference; it stays null while content
    /// has no children.
    /// </summary>
    private RectTransform Cell
    {
        get
        {
            if (null == cell && content.childCount > 0)
            {
                cell = content.GetChild(0).GetComponent<RectTransform>();
            }

            return cell;
        }
    }
    
    private void Start()
    {
        // Outside playtest mode the carousel and its title are hidden and no button listeners are
        // added.
        if (!UserStrategy.IsChristmasPlayTestMode())
        {
            gameObject.SetActive(false);
            titleImage.gameObject.SetActive(false);
            return;
        }
        
        upBtn.onClick.AddListener(OnUpPageClick);
        downBtn.onClick.AddListener(OnDownPageClick);
        LoadHideCell();
        InitHideChapterCellPos();
    }

    private void OnUpPageClick()
    {
        // +1 moves the content one page right, back toward earlier chapters, and decreases
        // chapterIndex.
        DoAnchorMove(1);
    }

    private void OnDownPageClick()
    {
        DoAnchorMove(-1);
    }
    
    public void OnDrag(PointerEventData eventData)
    {
        if (dragType == DragType.Horizontal)
        {
            // Tweened over 0.1 s toward the pointer, keeping the offset captured at drag start.
            content.DOAnchorPosX(eventData.position.x - horizontalOffect.x, 0.1f);
        }
        else if(dragType == DragType.Vertical)
        {
            if (onDrag != null)
            {
                // The delta is measured from the previous event; the stored position only advances
                // when onDrag is set.
                onDrag(eventData.position - verticalOffect);
                verticalOffect = eventData.position;
            }
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Multi-touch and drags starting outside the viewport leave dragType unchanged, so it
        // stays None after a completed drag.
        if (Input.touchCount > 1)
        {
            return;
        }
        
        if (!RectTransformUtility.RectangleContainsScreenPoint(hideChapters.viewport, eventData.position, Camera.main))
        {
            return;
        }

        // The first delta decides the axis; equal x and y counts as vertical.
        if (Mathf.Abs(eventData.delta.x) > Mathf.Abs(eventData.delta.y))
        {
            dragType = DragType.Horizontal;
            beginX = content.anchoredPosition.x;
        }
        else
        {
            dragType = DragType.Vertical;
            verticalOffect = Input.mousePosition;
            if (onDragBegin != null)
            {
                onDragBegin(eventData.position);
            }
        }

        horizontalOffect = eventData.position - content.anchoredPosition;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (dragType == DragType.Horizontal)
        {
            if (Cell)
            {
                // A last-frame delta over 5 px pages in the flick direction. Otherwise a drag past
                // half a cell width from beginX pages that way, for example 250 px with 400 px
                // cells, and a shorter drag snaps back with DoAnchorMove(0).
                if (Mathf.Abs(eventData.delta.x) > 5)
                {
                    DoAnchorMove(eventData.delta.x > 0 ? 1 : -1);
                }
                else if (Mathf.Abs(content.anchoredPosition.x - beginX) > Cell.sizeDelta.x / 2)
                {
                    DoAnchorMove(content.anchoredPosition.x > beginX ? 1 : -1);
                }
                else
                {
                    DoAnchorMove(0);
                }
            }
        }
        else  if(dragType == DragType.Vertical)
        {
            if (onDragEnd != null)
            {
                onDragEnd(eventData.position);
            }
        }

        dragType = DragType.None;
    }

    void LoadHideCell()
    {
        dots = new List<Image>();
        // Zero-based position of each chapter in the order the manager's Values are enumerated.
        int order = 0; // 章节顺序
        
        foreach (var item in Singleton<HideChapterManager>.Instance.GetHideChapters().Values)
        {
            dots.Add(Instantiate(dotPrefab, dotContainer));
            var chapterCell = Instantiate(hideChapterCell, hideChapters.content);
            if (null != item)
            {
                chapterCell.SetChapterInfo(item, order);   
            }
            
            TryUnLock(item, chapterCell, order);
            order++;
        }

        // Scrolls the chapter list to its left end.
        hideChapters.horizontalNormalizedPosition = 0;

        if (dots.Count > 0)
        {
            // The dot prefab's sprite is saved as the unselected look before the first dot is
            // marked selected.
            unSelectDot = dots[0].sprite;
            dots[0].sprite = selectDot;
        }
    }

    void TryUnLock(HideChapterInfo item, HideChapterCell cell, int order)
    {       
        // A chapter stays locked while its blockChapter is above the player's passed chapter.
        bool isLock = item.blockChapter > LevelManager.Instance.PassedChapter;

        if (!isLock)
        {
            // 解锁章节，顺序非连续解锁，先解锁的记录到本地缓存
            cell.UnLock();
            // Stores one past the highest unlocked order seen so far. Unlocking order 2 with
            // progress 0 stores 3, so orders 0 and 1 fail the check on later passes and play no
            // animation. The animation also needs blockChapter to equal the passed chapter and be
            // above 0.
            var progress = CPlayerPrefs.GetInt("hide_chapter_lock_progress", 0);
            if (progress <= order)
            {
                CPlayerPrefs.SetInt("hide_chapter_lock_progress", order+1);
                if (item.blockChapter == LevelManager.Instance.PassedChapter && item.blockChapter > 0)
                {
                    cell.PlayUnlockAnimation();
                }
            }
        }
        else
        {
            cell.Lock();
        }
    }

    /// <summary>
    /// v counts pages: positive moves right, negative moves left. With a 400 px cell, 20 px spacing
    /// and x = 0, v = -1 targets -420. isOnce places the content at once instead of tweening it.
    /// </summary>
    void DoAnchorMove(int v, bool isOnce = false)
    {
        x = x ?? beginX;
        var offsetX = Cell.sizeDelta.x + layoutGroup.spacing;
        var targetX = LimitValue((float)x + offsetX * v);
        x = targetX;
        
        if (isOnce)
        {
            content.anchoredPosition = new Vector2(targetX, content.anchoredPosition.y);
        }
        else
        {
            // Stops any running tween on content, including drag-follow tweens, before the page
            // tween starts.
            DOTween.Kill(content);
            content.DOAnchorPosX(targetX, 0.3f);        
        }

        // The dot changes only when CustomUtil.InBetween accepts the new index; v = 0 leaves it
        // unchanged.
        if (CustomUtil.InBetween(chapterIndex - v, 0, dots.Count))
        {
            dots[chapterIndex].sprite = unSelectDot;
            chapterIndex = chapterIndex - v;
            dots[chapterIndex].sprite = selectDot;
        }
    }

    float LimitValue(float v)
    {
        // Leftmost allowed x. With 5 cells of 400 px and 20 px spacing this is -1680, so targets
        // are clamped to the range -1680 to 0.
        float minMove = (Cell.sizeDelta.x + layoutGroup.spacing) * (content.childCount - 1) * -1;
        return Mathf.Min(0, Mathf.Max(minMove, v));
    }

    void InitHideChapterCellPos()
    {
        var cellOrder = CPlayerPrefs.GetInt("hide_chapter_current_order", 0);
        // The saved order is negated so the content jumps that many pages left without animation.
        DoAnchorMove(-cellOrder, true);
    }
    
    enum DragType
    {
        None,
        Horizontal,
        Vertical
    }

}

/*
 * Builds the scrolling chapter-select screen. Start plays home music unless muted, creates one row
 * container per three chapters and one cell per chapter in LoadCells, then defers FixPosition to
 * the end of the frame so the list opens scrolled to the current chapter. Cells are kept in
 * chapter order, so cells[i] is chapter i + 1; both FixPosition and the unlock animation index
 * into that list. Drags reported by hideChaptersController move the content directly while the
 * ScrollRect is switched off.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Chapter界面顶层逻辑
/// </summary>
public class ChaptersController : BaseController
{
    public Canvas canvas;
    public Transform contentTransform;
    public Sprite highlightedFrame;
    public ChapterCell cellPrefab;
    public Transform cellContainer;
    public ScrollRect scrollRect;
    public HideChaptersController hideChaptersController;
    public Button coinGroupButton;
    public Button energyGroupButton;
    public GameObject handPrefab;
    /// <summary>
    /// RectTransform of contentTransform, cached in Start and moved by FixPosition and OnDrag.
    /// </summary>
    RectTransform content;
    List<ChapterCell> cells;

    // Use this for initialization
    void Start()
    {
        if (!CPlayerPrefs.GetBool("is_quiet_music", false))
            SoundManager.PlayHomeMusic();
        content = contentTransform.GetComponent<RectTransform>();
        LoadCells();
        // OnDragBegin and OnDragEnd switch the ScrollRect off and on around the OnDrag calls.
        hideChaptersController.onDrag = OnDrag;
        hideChaptersController.onDragBegin = OnDragBegin;
        hideChaptersController.onDragEnd = OnDragEnd;

        //初始位置调整.
        Timer.ScheduleEndOfFrame(FixPosition, this);

        //能量组日志记录.
        EnergyGroup egroup = energyGroupButton.GetComponent<EnergyGroup>();
        if (egroup != null)
        {
            egroup.SetLogTag("Chapter_head_live");
        }

        //钻石组日志记录.
        CoinGroup cgroup = coinGroupButton.GetComponent<CoinGroup>();
        if (cgroup != null)
        {
            cgroup.SetLogTag("Chapter_head_coin");
        }
    }

    private void LoadCells()
    {
        cells = new List<ChapterCell>();

        //是否需要额外添加一行Cell.
        int extRow = (LevelManager.Instance.ChapterCount % 3 > 0) ? 1 : 0;

        for ( int i = 0; i < LevelManager.Instance.ChapterCount / 3 + extRow; i++)
        {
            Transform row = Instantiate(cellContainer, contentTransform);
        }
        for (int i = 0; i < LevelManager.Instance.ChapterCount; i++)
        {
            int chapter = i + 1;
            ChapterInfo chapterInfo = LevelManager.Instance.GetChapter(chapter);
            ChapterCell cell = Instantiate(cellPrefab, GetContainer(i));

            // Cells with no ChapterInfo are still placed and added, so cells keeps one entry per
            // chapter in order.
            if (chapterInfo != null)
            {
                var cover = MonoSingleton<StoryAssetsManager>.Instance.GetStoryCover(chapterInfo.StoryId);

                cell.SetChapterInfo(chapterInfo, cover);
            }
            if (chapter == LevelManager.Instance.CurrentChapter)
            {
                cell.SetChapterFrame(highlightedFrame);
            }

            cells.Add(cell);
        }

        // Must run after the loop, because it reads cells by index.
        TryPlayUnBlockAnimation();
        if (SceneNavigator.ChapterUnlockedJustNow && UserStrategy.IsRetentionTestMode())
        {
        }

    }

    /// <summary>
    /// Compares the stored chapter_lock_progress (default 1) with the current chapter to decide
    /// whether the newest chapter still needs its unlock animation. Example: stored 2 and current
    /// chapter 3 give targetIndex 2; 2 &lt;= 2, so cells[2] is locked, animated after one second,
    /// and 3 is saved, so the next visit skips it.
    /// </summary>
    private void TryPlayUnBlockAnimation()
    {
        var unlockProgress = CPlayerPrefs.GetInt("chapter_lock_progress", 1);

        //第一次解锁特殊处理，做第一次提示动画
        if (UserStrategy.IsChristmasPlayTestMode()
        && CPlayerPrefs.GetBool("first_chapter_lock_progress", true)
        && unlockProgress == 1
        && LevelManager.Instance.CurrentChapter == 1)
        {
            var chapterCell = cells[0];
            chapterCell.PlayParticleAnimation(() =>
            {
                var hand = Instantiate(handPrefab, chapterCell.transform);
            });
            // Clearing the flag here makes this first-chapter hint play only once.
            CPlayerPrefs.SetBool("first_chapter_lock_progress", false);
        }

        var targetIndex = LevelManager.Instance.CurrentChapter - 1;
        if (unlockProgress <= targetIndex)
        {
            var chapterCell = cells[targetIndex];
            // Locked straight away so the cell shows as locked until the delayed animation opens
            // it.
            chapterCell.Lock();

            //chapter cell的解锁动画一定要放再延时调用里面。
            Timer.Schedule(1f, () =>
            {
                chapterCell.PlayUnlockAnimation(() =>
                {
                    var hand = Instantiate(handPrefab, chapterCell.transform);
                });
            }, this);

            CPlayerPrefs.SetInt("chapter_lock_progress", targetIndex + 1);
        }

    }

    /// <summary>
    /// Behaves like the back button and always returns true.
    /// </summary>
    protected override bool HandleBackEvent()
    {
        OnBackClicked();
        return true;
    }

    public void OnBackClicked()
    {
        SoundManager.ClickSound();
        SceneNavigator.GoHome();

        // Analytics event recorded after the navigation home is requested.
        FirebaseAnalyticsUtil.recordUserBehavior("Chapter_head_back");
    }

    /// <summary>
    /// Scrolls content to the row holding the current chapter: the heights of all earlier rows plus
    /// spacing are summed, then a quarter of the screen height is subtracted. Example: two earlier
    /// rows of 300 with spacing 20 give 640; on a 1920-high screen fixY is 640 − 480 = 160.
    /// </summary>
    void FixPosition()
    {
        float fixY = 0;
        Transform row = null;
        var vlg = contentTransform.GetComponent<VerticalLayoutGroup>();
        var spacing = vlg.spacing;
        var targetIndex = LevelManager.Instance.CurrentChapter - 1;
        // Clamps the current chapter's index into the range of cells.
        targetIndex = targetIndex >= cells.Count ? cells.Count - 1 : targetIndex;
        targetIndex = targetIndex < 0 ? 0 : targetIndex;
        row = cells[targetIndex].transform.parent;
        // A cell created without a row container has no parent, and then no scroll is applied.
        if (null == row)
        {
            return;
        }
        var cellContainer = row.parent;
        for (int i = 0; i < row.GetSiblingIndex(); i++)
        {
            fixY += cellContainer.GetChild(i).GetComponent<RectTransform>().sizeDelta.y + spacing;
        }
        fixY -= Screen.height / 4f;
        content.anchoredPosition = new Vector2(content.anchoredPosition.x, fixY);
    }

    /// <summary>
    /// Rows start at child index 1 of the content, so index / 3 + 1 picks the row: chapter index 4
    /// lands in child 2. Returns null when that child doesn't exist.
    /// </summary>
    Transform GetContainer(int index)
    {
        int rowIndex = index / 3 + 1;
        if (rowIndex < contentTransform.transform.childCount)
        {
            return contentTransform.transform.GetChild(rowIndex);
        }
        return null;
    }

    void OnDragBegin(Vector2 v)
    {
        // Disabling the ScrollRect keeps it from moving content while OnDrag positions it by hand.
        scrollRect.enabled = false;
    }

    void OnDrag(Vector2 offect)
    {
        // The y position is floored at minus a quarter of the screen height (integer division),
        // e.g. -480 on a 1920-high screen, so the list can be pulled down only that far.
        float dragY = content.anchoredPosition.y + offect.y;
        dragY = dragY < -(Screen.height / 4) ? -(Screen.height / 4) : dragY; //设置底边界面板入.
        content.anchoredPosition = new Vector2(content.anchoredPosition.x, dragY);
    }

    void OnDragEnd(Vector2 v)
    {
        // Hands scrolling back to the ScrollRect once the drag ends.
        scrollRect.enabled = true;
    }
}

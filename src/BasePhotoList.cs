/*
 * A scrolling grid of photo feed entries that loads data page by page and recycles its cells.
 * Start either restores list data cached by OnlineGameManager or requests a page through
 * RequestData. A successful response appends models, advances loadedPage and calls FillList, which
 * creates one container per model. After a short timer it binds PhotoFeedCell instances only to
 * containers near the viewport. Each scroll change recomputes that window, returns cells that left
 * it to a reuse pool, and preloads the next page near the end of the data. requestState blocks
 * overlapping requests, and subclasses hook the refresh, loading-finished, title and
 * pull-to-refresh steps.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public abstract class BasePhotoList : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    [SerializeField] private GameObject nullHint;

    public Transform scrollContent;
    public PhotoFeedCellContainer containerPrefab;
    public PhotoFeedCell cellPrefab;
    public ScrollRect scrollRect;
    public GridLayoutGroup gridLayoutGroup;
    public Image loading;
    public Button retryBtn;

    /// <summary>
    /// One container per model, at the same index as feedModels; containers are only ever added,
    /// never removed, so a refresh reuses them.
    /// </summary>
    private List<PhotoFeedCellContainer> cellContainers;
    /// <summary>
    /// Cells detached from containers, handed out again last-in first-out by GetCellElement.
    /// </summary>
    private List<PhotoFeedCell> cellReusePool;
    /// <summary>
    /// Half-open range [minCellIndex, maxCellIndex) of model indices that had a cell bound at the
    /// end of the last AdjustCurrentCells.
    /// </summary>
    private int minCellIndex;
    private int maxCellIndex;

    /// <summary>
    /// Visible rows plus one row of margin each side; may be -1 or past the last row, clamped when
    /// turned into cell indices.
    /// </summary>
    private int minRowIndex;
    private int maxRowIndex;

    /// <summary>
    /// Scroll events are ignored until FillList has run, and again after OnRefreshClick clears the
    /// list.
    /// </summary>
    private bool isFilled;
    private int listType;

    protected RequestState requestState = RequestState.None;
    protected abstract int GetListType();

    protected int sortType;

    public List<PhotoFeedModel> feedModels;
    [HideInInspector] public int enterIndex;
    [HideInInspector] public int loadedPage;
    [HideInInspector] public int totalPages;
    protected ListType listModelType;
    /// <summary>
    /// Lowest allowed content y; -300 lets the content be pulled 300 units below the top, and
    /// subclasses compare against it to trigger pull-to-refresh.
    /// </summary>
    protected float maxNormalized = -300;
    /// <summary>
    /// Makes the jump to enterIndex happen only on the first fill after Start.
    /// </summary>
    private bool isStart;
    /// <summary>
    /// Kept so the connection-failed dialog can retry navigation to the same level.
    /// </summary>
    private Action retrtAction;
    private Vector2 beginDragPosition;
    private bool isPullToRefresh;

    protected enum RequestState
    {
        None = 0,
        Done,
        Requesting,
        Fail,
    }

    protected virtual void Start()
    {
        isStart = true;
        loading.gameObject.SetActive(false);
        // The lists must exist before DataInit, because FillList and AdjustCurrentCells read them.
        cellContainers = new List<PhotoFeedCellContainer>();
        cellReusePool = new List<PhotoFeedCell>();
        listType = GetListType();
        scrollRect.onValueChanged.AddListener(OnValueChanged);
        DataInit();
    }

    //只在第一次Start时加载
    private void DataInit()
    {
        // 如果缓存里有数据,就读取缓存数据,否则就重新加载
        var listData = Singleton<OnlineGameManager>.Instance.GetListData(listModelType);
        // Cached data is reused only if it has models and enterIndex still points inside them;
        // otherwise paging restarts from page 1.
        if (listData != null)
        {
            feedModels = listData.feedModels;
            enterIndex = listData.enterIndex;
            loadedPage = listData.loadedPage;
            totalPages = listData.totalPages;
            if (feedModels != null && feedModels.Count > 0 && enterIndex < feedModels.Count)
            {
                FillList();
            }
            else
            {
                loadedPage = 0;
                LoadData();
            }
        }
        else
        {
            LoadData();
        }
    }

    public virtual void CheckLoad()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        switch (requestState)
        {
            case RequestState.Done:
                // 加载完数据之后,如果没有数据,就是空的
                if (feedModels.Count == 0)
                    nullHint.gameObject.SetActive(true);
                break;
            // LoadData returns at once while Requesting, so the state is reset first to let a
            // fresh request go out.
            case RequestState.Requesting:
                ChangeRequestState(RequestState.Done);
                LoadData();
                break;
            case RequestState.Fail:
                // Retry is offered only when there is nothing on screen to fall back on.
                if (feedModels == null || feedModels.Count == 0)
                    retryBtn.gameObject.SetActive(true);
                break;
        }
    }

    protected void LoadData(bool isForceRequest = false, Action<string> onCompleted = null, Action<string> onError = null
        , bool isPullRefresh = false, int? page = null)
    {
        // A scroll-triggered preload and a retry can both reach here; this keeps one request in
        // flight.
        if (requestState == RequestState.Requesting)
            return;

        ChangeRequestState(RequestState.Requesting);
        // 手动刷新不用加loading动画,单独加进度条
        loading.gameObject.SetActive(!isPullRefresh);
        retryBtn.gameObject.SetActive(false);
        RequestData(isForceRequest, onCompleted, onError, page);
    }

    public void Retry()
    {
        LoadData();
    }

    //Request data mehthod
    protected virtual void RequestData(bool isForceRequest, Action<string> onCompleted = null, Action<string> onError = null,
        int? page = null)
    {
        var request = new ApiLevelFeed(gameObject);

        if (onCompleted != null)
            request.OnSuccess += onCompleted;
        if (onError != null)
            request.OnError += onError;
        request.OnError += OnFeedsError;
        request.OnSuccess += OnFeedsSuccess;
        // Restore Cache first to show something even if not connectted.
        request.OnCacheRestore = request.OnSuccess;

        // When every page has been loaded, step back to the last page: loadedPage 5 with
        // totalPages 5 becomes 4 and requests page 5 again; totalPages 0 means nothing is known
        // yet.
        loadedPage = (loadedPage < totalPages || totalPages == 0) ? loadedPage : totalPages - 1;
        loadedPage = page == null ? loadedPage : page.Value;
        // Server pages are 1-based while loadedPage counts pages already loaded.
        request.Request(listType, loadedPage + 1, isForceRequest, sortType);
    }

    //On request successfully
    protected virtual void OnFeedsSuccess(string data)
    {
        ChangeRequestState(RequestState.Done);
        loading.gameObject.SetActive(false);

        var modelList = ApiLevelFeed.ParseResponse(data);

        // An empty or missing list is replaced by the parsed page; otherwise the page is appended,
        // keeping indices aligned with cellContainers.
        if (feedModels == null || feedModels.Count == 0)
            feedModels = modelList.PhotoFeedModels;
        else
            feedModels.AddRange(modelList.PhotoFeedModels);

        loadedPage = loadedPage + 1;
        totalPages = modelList.PagesCount;
        sortType = modelList.SortType;

        FillList();
        OnLoadingFinish();
    }

    protected virtual void OnLoadingFinish()
    {
    }

    //On request fail
    protected virtual void OnFeedsError(string error)
    {
        ChangeRequestState(RequestState.Fail);
        //Wait 2s to show loading fail text
        Timer.Schedule(2f, () =>
        {
            loading.gameObject.SetActive(false);
            if (feedModels == null || feedModels.Count == 0)
                retryBtn.gameObject.SetActive(true);
        }, this);
    }

    protected virtual void FillList()
    {
        isFilled = true;
        scrollContent.gameObject.SetActive(true);

        var modelCount = feedModels.Count;
        nullHint.gameObject.SetActive(modelCount == 0);

        var containerCount = cellContainers.Count;
        // Only the shortfall is created: 20 models and 12 existing containers add 8.
        for (int j = 0; j < modelCount - containerCount; ++j)
        {
            PhotoFeedCellContainer container =
                Instantiate(containerPrefab, scrollContent);
            container.transform.SetParent(scrollContent);
            cellContainers.Add(container);
        }

        // last items, scrool to last, first items, scrool to first
        Timer.Schedule(0.01f, () =>
        {
            if (isStart)
            {
                isStart = false;
                // Scrolls down by one row height per enterIndex: a cell height of 300 with spacing
                // 20 and enterIndex 4 gives y = 1280.
                scrollRect.content.anchoredPosition = Vector2.up *
                                                      (gridLayoutGroup.cellSize.y + gridLayoutGroup.spacing.y) *
                                                      enterIndex;
            }
            CalculateVisibleRowRange();
            AdjustCurrentCells();
        }, this);
    }

    #region 下拉刷新按钮

    public void OnRefreshClick()
    {
        scrollRect.verticalNormalizedPosition = 1;
        // Old models, cached pages and bound cells are discarded here; the new page is loaded by
        // the caller or a subclass.
        feedModels.Clear();
        var cacher = new ApiLevelFeed(gameObject);
        cacher.ClearAllCache(listType, 2, totalPages, sortType);

        scrollContent.gameObject.SetActive(false);
        isFilled = false;
        // With both counters at 0, the next RequestData asks for page 1.
        loadedPage = 0;
        totalPages = 0;

        // Bound cells go back to the pool and their containers are left empty, so stale models are
        // not shown when data returns.
        for (var i = minCellIndex; i < maxCellIndex; ++i)
        {
            RecycleCell(i);
        }
        minCellIndex = 0;
        maxCellIndex = 0;
        OnRefresh();

        PlatformUtils.ReportEvent("online", "home", "refresh");
    }

    protected virtual void OnRefresh()
    {
    }

    protected virtual void OnDestroy()
    {
        scrollRect.onValueChanged.RemoveAllListeners();
    }

    #endregion

    private void OnCellClicked(PhotoFeedModel feedModel)
    {
        SoundManager.StopHomeMusic();
        // Remembered so the list can be cached with this position once navigation succeeds.
        enterIndex = feedModels.IndexOf(feedModel);
        Singleton<OnlineGameManager>.Instance.SetOnlineType(OnlineType.CommonLevle);

        retrtAction = () =>
        {
            GotoLevel(feedModel);
        };

        GotoLevel(feedModel);
    }

    private void GotoLevel(PhotoFeedModel feedModel)
    {
        SceneNavigator.GotoPhotoBattle(feedModels, feedModel, this, () =>
            {
                // 跳转成功才储存缓存,失败就不需要储存缓存了,跳转失败的时候,loadedPage已经会比实际大了,因为它是加载成功就++的,跳转失败的时候,在滑动到底部的时候,根据loadedPage显示越界了
                Singleton<OnlineGameManager>.Instance.SetListData(listModelType, this);
            }
            , () => { ConnectionFailedDialog.ShowDialog(retrtAction); }
        );
    }

    public void OnValueChanged(Vector2 value)
    {
        if (isFilled == false)
        {
            return;
        }

        // The row range must be updated before cells are rebound, and PreloadNextPage reads the
        // maxCellIndex that binding has just stored.
        CalculateVisibleRowRange();
        AdjustCurrentCells();
        PreloadNextPage();
        LimitNormalizedPosition();
        CheckIsMoveTitleImage();
    }

    protected virtual void LimitNormalizedPosition()
    {
        // The content can be pulled down past the top by at most -maxNormalized units.
        if (scrollRect.content.anchoredPosition.y < maxNormalized)
        {
            scrollRect.content.anchoredPosition = new Vector2(scrollRect.content.anchoredPosition.x, maxNormalized);
        }
    }

    protected virtual void CheckIsMoveTitleImage()
    {
    }

    protected virtual void CheckRefresh()
    {
    }

    private void AdjustCurrentCells()
    {
        // Rows become model indices: with 3 columns and rows -1 to 5 this gives -3 to 15, clamped
        // to 0 and to the model count. The local variables hold the new range, and
        // this.minCellIndex and this.maxCellIndex still hold the previous one.
        var minCellIndex = minRowIndex * GetCellColumnCount();
        var maxCellIndex = maxRowIndex * GetCellColumnCount();

        minCellIndex = Mathf.Max(minCellIndex, 0);
        maxCellIndex = Mathf.Min(maxCellIndex, feedModels.Count);
        // 强行截掉没有数据部分,即黑色部分;minCellIndex和maxCellIndex已经是最新值了,this.minCellIndex和this.maxCellIndex还是缓存值

        if (minCellIndex == this.minCellIndex && maxCellIndex == this.maxCellIndex)
        {
            return;
        }

        // First, cells below the new start are recycled, but only those that were actually bound.
        for (var i = this.minCellIndex; (i < minCellIndex) && (i < this.maxCellIndex); ++i)
        {
            RecycleCell(i);
        }

        // Next, recycle bound cells at or past the new end: going from 0–15 to 3–18 recycles 0, 1
        // and 2 here and nothing in this loop.
        for (var i = Mathf.Max(maxCellIndex, this.minCellIndex); i < this.maxCellIndex; ++i)
        {
            RecycleCell(i);
        }

        // Every index in the new range is re-initialised, but only indices outside the old range
        // get a cell; in the 3–18 example those are 15, 16 and 17.
        for (var i = minCellIndex; (i < cellContainers.Count) && (i < maxCellIndex); ++i)
        {
            var cellContainer = cellContainers[i];

            if ((i < this.minCellIndex) || (i >= this.maxCellIndex))
            {
                var element = GetCellElement(i);
                cellContainer.Element = element;
            }

            var levelCellInfo = feedModels[i];
            ElementInit(cellContainer, levelCellInfo, i);
        }

        this.minCellIndex = minCellIndex;
        this.maxCellIndex = maxCellIndex;
    }

    /// <summary>
    /// Starts the next page once the bound range reaches past the third-to-last model: with 20
    /// models, maxCellIndex 18 &gt; 17 triggers a load, and LoadData's guard stops repeats.
    /// </summary>
    private void PreloadNextPage()
    {
        // 显示的最后一个元素小于数据的最后一个元素,即还没有到数据的最后一个
        if (loadedPage < totalPages && maxCellIndex > ((feedModels.Count) - 3))
        {
            LoadData();
        }
    }

    protected virtual void ElementInit(PhotoFeedCellContainer cellContainer, PhotoFeedModel levelCellInfo, int index)
    {
        cellContainer.Element.SetFeedModel(levelCellInfo);
        cellContainer.Element.SetCellClickListener(OnCellClicked);
        // The base list never shows the hot tag; subclasses override this to mark entries.
        cellContainer.Element.SetIsHot(false);
    }

    private void CalculateVisibleRowRange()
    {
        var viewPortHeight = scrollRect.viewport.rect.height;
        var contentYPosition = scrollRect.content.anchoredPosition.y;
        var scrollHeight = scrollRect.content.rect.height;

        // Integer division by the row height, with a row of margin each side: row height 320, y
        // 1000 and viewport 1600 give rows 2 to 9. A pulled-down y of -200 truncates to 0, giving
        // -1.
        minRowIndex = (int)(contentYPosition / GetCellHeight()) - 1;
        maxRowIndex = (int)((contentYPosition + viewPortHeight) / GetCellHeight()) + 1;
    }

    //returns the column count to calculate the row number
    private int GetCellColumnCount()
    {
        return gridLayoutGroup.constraintCount;
    }

    //returns the cell height to calculate the column
    private float GetCellHeight()
    {
        return gridLayoutGroup.cellSize.y + gridLayoutGroup.spacing.y;
    }

    //Scroll to the cell based on index
    private void ScrollToCell(int index)
    {
        Vector2 scrollPos = scrollRect.content.anchoredPosition;
        // Puts row index - 1 at the top of the viewport, never above the content start.
        scrollPos.y = Mathf.Max(0, ((index - 1) * GetCellHeight()));
        scrollRect.content.anchoredPosition = scrollPos;
    }

    protected virtual void ChangeRequestState(RequestState state)
    {
        requestState = state;
    }

    #region 移动图片

    public void OnBeginDrag(PointerEventData eventData)
    {
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Dragging re-evaluates where the subclass title image is parented.
        CheckIsMoveTitleImage();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Releasing a drag lets subclasses check for pull-to-refresh.
        CheckRefresh();
    }

    #endregion


    #region Handle infinite scroll

    private PhotoFeedCell GetCellElement(int cellIndex)
    {
        var cellContainer = cellContainers[cellIndex];

        // A pooled cell is moved under the target container and re-centred; the pool only grows
        // when cells are recycled.
        if (cellReusePool.Count > 0)
        {
            var element = cellReusePool[cellReusePool.Count - 1];
            cellReusePool.RemoveAt(cellReusePool.Count - 1);
            element.transform.SetParent(cellContainer.transform);
            element.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
            return element;
        }

        return Instantiate(cellPrefab, cellContainer.transform);
    }

    private void RecycleCell(int cellIndex)
    {
        // Indices past the created containers have nothing bound.
        if (cellIndex >= cellContainers.Count)
        {
            return;
        }

        var cellContainer = cellContainers[cellIndex];

        // Clearing Element detaches and deactivates the cell through the container's setter before
        // it is reused.
        if (cellContainer.Element != null)
        {
            cellReusePool.Add(cellContainer.Element);
            cellContainer.Element = null;
        }
    }

    #endregion
}

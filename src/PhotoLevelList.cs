/*
 * A photo list for list type 1 that uses the base feed request. The first ten entries are marked
 * hot, and a logo animation runs while requesting. The title image is reparented as the content is
 * pulled, and releasing a drag far enough past the top force-reloads page 1.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PhotoLevelList : BasePhotoList
{
    [SerializeField] private RectTransform titleImage;
    [SerializeField] private Animator LogoAnimator;
    private Transform titleParent;
    private Vector3 titlePos;

    private Coroutine animationCor;

    private float playingTime = 0;

    private void Awake()
    {
        titleParent = titleImage.transform.parent;
        titlePos = titleImage.anchoredPosition;
    }

    protected override void Start()
    {
        listModelType = ListType.Photo;

        base.Start();
        LogoAnimator.enabled = false;
        retryBtn.onClick.AddListener(() => { LoadData(); });
    }

    protected override int GetListType()
    {
        return 1;
    }

    protected override void ElementInit(PhotoFeedCellContainer cellContainer, PhotoFeedModel levelCellInfo, int index)
    {
        base.ElementInit(cellContainer, levelCellInfo, index);
        cellContainer.Element.SetIsHot(index < 10);
    }

    protected override void ChangeRequestState(RequestState state)
    {
        base.ChangeRequestState(state);

        if (state == RequestState.Requesting)
        {
            // A single coroutine is started and polls every 5 seconds until the request leaves
            // Requesting.
            if (animationCor == null)
            {
                LogoAnimator.enabled = true;
                animationCor = StartCoroutine(PlayAnimation(5f));
            }

            LogoAnimator.enabled = true;
        }
    }

    private void TitleImageIdle()
    {
        if (titleImage.transform.parent != scrollRect.viewport)
        {
            titleImage.anchoredPosition = titlePos;
            titleImage.transform.SetParent(scrollRect.viewport);
        }
    }

    private void TitleImageFollow()
    {
        if (titleImage.transform.parent != titleParent)
        {
            titleImage.transform.SetParent(titleParent);
            titleImage.anchoredPosition = titlePos;
        }
    }

    protected override void OnRefresh()
    {
        base.OnRefresh();
        TitleImageIdle();
    }

    protected override void OnLoadingFinish()
    {
        base.OnLoadingFinish();
        TitleImageFollow();
    }

    /// <summary>
    /// Re-schedules itself without replacing animationCor, which is cleared only when polling
    /// stops.
    /// </summary>
    private IEnumerator PlayAnimation(float interval)
    {
        yield return new WaitForSeconds(interval);
        if (requestState == RequestState.Requesting)
        {
            StartCoroutine(PlayAnimation(interval));
        }
        else
        {
            LogoAnimator.enabled = false;
            animationCor = null;
        }
    }

    protected override void CheckIsMoveTitleImage()
    {
        // Beyond 135 units of pull-down the title sits on the viewport; otherwise it follows its
        // original parent.
        if (scrollRect.content.anchoredPosition.y <= -135)
        {
            TitleImageIdle();
        }
        else
            TitleImageFollow();
    }

    protected override void CheckRefresh()
    {
        base.CheckRefresh();

        // The threshold is 10 units short of the maximum pull allowed by LimitNormalizedPosition.
        if (scrollRect.content.anchoredPosition.y < maxNormalized + 10)
        {
            scrollRect.enabled = false;
            sortType = 0;
            LoadData(true, OnCompleted, OnError, true, 0);
        }
    }

    private void OnCompleted(string data)
    {
        // Runs before OnFeedsSuccess because it was subscribed first, so the old list is cleared
        // before the new page fills it.
        OnRefreshClick();
        scrollRect.enabled = true;
    }

    private void OnError(string error)
    {
        Timer.Schedule(2, () =>
        {
            scrollRect.enabled = true;
        }, this);
    }
}

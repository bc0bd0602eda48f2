/*
 * Loads the next level of a photo feed, or fetches the next feed page when the current list runs
 * out. A level load shows the transition loader and runs LoadPlayInfo on a temporary GameObject.
 * It waits for two completion calls, then fires onCompleted and destroys that object; a failure
 * shows the connection dialog with a retry of the same load. In Feed mode an exhausted list makes
 * RequestData ask for the next page, and OnFeedsSuccess advances the shared list model and opens
 * that page's first model; otherwise the scene returns to the main battle screen.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using SimpleJSON;
using Utils;
using LitJson;

public class LoadingPhotoGame
{
    private GameObject gameObject;
    private Action onCompleted;
    private Action onError;
    private MonoBehaviour mono;
    private int donePicCount;

    private PhotoFeedModelList photoFeedModelList;
    private ListType currentListType;
    private Action retryAction = null;


    public void LoadEnter(List<PhotoFeedModel> feedModels, ref PhotoFeedModel feedModel,   MonoBehaviour mono, Action onCompleted = null, Action onError = null)
    {
        // IndexOf returns -1 for a model not in the list, giving index 0, so the step is always
        // one past the current model; e.g. current at 2 gives 3.
        int index = feedModels.IndexOf(feedModel) + 1;
        if (CustomUtil.InBetween(index, 0, feedModels.Count))
        {
            // feedModel is passed by ref so the caller learns which model is now being played.
            feedModel = feedModels[index];
            LoadEnter(feedModel.LevelID, mono, onCompleted, onError);
        }
        else
        {
            currentListType = OnlineGameManager.Instance.GetCurrentListType();

            if (currentListType == ListType.Feed)
            {
                FeedOutOfBounds(mono, onCompleted, onError);
            }
            else
            {
                SceneNavigator.GotoBattleMain();
            }
        }
    }

    public void LoadEnter(string levelId, MonoBehaviour mono, Action onCompleted = null, Action onError = null)
    {
        this.onCompleted = onCompleted;
        this.onError = onError;

        gameObject = new GameObject();
        LevelTransitionDialog.StartLoading();
        /*加载Info数据*/
        LoadPlayInfo loadPlayInfo = new LoadPlayInfo(gameObject, mono);
        // The retry repeats the same id with the same callbacks and is handed to the connection
        // dialog on failure.
        retryAction = () =>
        {
            loadPlayInfo.LoadInfo(levelId, OnLoadCompleted, OnLoadFail);
        };

        loadPlayInfo.LoadInfo(levelId, OnLoadCompleted, OnLoadFail);

    }

    private void OnLoadCompleted()
    {
        // onCompleted and the cleanup run only on the second completion call; the count then
        // returns to 0 so the next load starts fresh.
        if (++donePicCount == 2)
        {
            if (onCompleted != null)
            {
                onCompleted.Invoke();
            }

            donePicCount = 0;
            UnityEngine.GameObject.Destroy(gameObject);
        }
    }

    private void OnLoadFail()
    {
        if (onError != null)
        {
            onError.Invoke();     
        }

        LevelTransitionDialog.EndLoading(true);
        ConnectionFailedDialog.ShowDialog(retryAction);
        GameObject.Destroy(gameObject);
    }

    protected virtual void RequestData(bool isForceRequest)
    {
        ApiLevelFeed apiLevelFeed = new ApiLevelFeed(new GameObject());
        apiLevelFeed.OnError = this.OnFeedsError;
        apiLevelFeed.OnSuccess = this.OnFeedsSuccess;
        apiLevelFeed.OnCacheRestore = this.OnFeedsSuccess;

        ListModel listModel = OnlineGameManager.Instance.GetListData();

        // loadedPage counts pages already fetched; e.g. loadedPage 2 of totalPages 5 requests page
        // 3, while 5 of 5 returns to the main battle screen.
        int nextPage = listModel.loadedPage;

        if (nextPage < listModel.totalPages)
        {
            apiLevelFeed.Request(1, nextPage + 1, isForceRequest);
        }
        else
        {
            SceneNavigator.GotoBattleMain();
        }
    }

    private void OnFeedsError(string error)
    {
        if (onError != null)
        {
            onError.Invoke();
        }

        // Retrying asks for the same page, because loadedPage only advances in OnFeedsSuccess.
        ConnectionFailedDialog.ShowDialog(() =>
        {
            RequestData(false);
        });
    }

    private void OnFeedsSuccess(string data)
    {
        ListModel listModel = OnlineGameManager.Instance.GetListData();

        // Both counters advance before the response is parsed, so they move even when the page
        // holds no models.
        listModel.enterIndex++;
        listModel.loadedPage++;
        photoFeedModelList = ApiLevelFeed.ParseResponse(data);
        List<PhotoFeedModel> feedModels = photoFeedModelList.PhotoFeedModels;
        OnlineGameManager.Instance.AddFeedModels(currentListType, feedModels);

        if (feedModels != null && feedModels.Count > 0)
        {
            // Play resumes at the first model of the newly fetched page, keeping the stored error
            // callback.
            SceneNavigator.GotoPhotoBattle(feedModels, feedModels[0], mono, null, onError);
        }

    }

    private void FeedOutOfBounds(MonoBehaviour mono, Action onCompleted, Action onError)
    {
        // Stored for OnFeedsSuccess and OnFeedsError, which run later from the API callbacks.
        this.mono = mono;
        this.onError = onError;
        this.onCompleted = onCompleted;

        LevelTransitionDialog.StartLoading();
        RequestData(false);
    }
}

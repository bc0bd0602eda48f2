/*
 * The user's play history shown as a photo list. Instead of paged feed requests, it asks
 * ApiLevelList for levels from UserFav.Instance.GetPlayHistory(20). Responses go through the same
 * success and error handlers, and it is cached under ListType.PlayedHistory.
 */
using System;
using DG.Tweening;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class UserPlayHistoryList : BasePhotoList
{
    protected override void Start()
    {
        listModelType = ListType.PlayedHistory;
        base.Start();
    }

    protected override void RequestData(bool isForceRequest, Action<string> onCompleted = null, Action<string> onError = null,
        int? page = null)
    {
        var request = new ApiLevelList(gameObject);

        if (onCompleted != null)
            request.OnSuccess += onCompleted;
        if (onError != null)
            request.OnError += onError;
        request.OnError += OnFeedsError;
        request.OnSuccess += OnFeedsSuccess;
        // Restore Cache first to show something even if not connectted.
        request.OnCacheRestore = request.OnSuccess;
        // The page arguments are ignored here; the request is driven only by the play history.
        request.Request(UserFav.Instance.GetPlayHistory(20));
    }

    protected override int GetListType()
    {
        return 0;
    }

    protected override void ElementInit(PhotoFeedCellContainer cellContainer, PhotoFeedModel levelCellInfo, int index)
    {
        base.ElementInit(cellContainer, levelCellInfo, index);
    }
}

/*
 * Exposes the online mode state to the rest of the game by forwarding to two helpers.
 * OnlineRequest holds the online type and the current level resource configuration; OnlineList
 * holds photo lists by list type.
 */
using System.Collections.Generic;
using Utils;
using UnityEngine;

public class OnlineGameManager : Singleton<OnlineGameManager>
{
    private OnlineRequest onlineRequest;
    private OnlineList onlineList;

    public OnlineGameManager()
    {
        onlineRequest = new OnlineRequest();
        onlineList = new OnlineList();
    }

    /// <summary>
    /// Static and public; this class only declares it.
    /// </summary>
    public static bool isReview = false;

    public void SetOnlineType(OnlineType type)
    {
        onlineRequest.SetOnlineType(type);
    }

    public OnlineType GetOnlineType()
    {
        return onlineRequest.GetOnlineType();
    }

    public void SetLevelResConfig(LevelResConfig config)
    {
        onlineRequest.SetLevelResConfig(config);
    }

    public LevelResConfig GetLevelResConfig()
    {
        // Logs on every call before returning the stored configuration.
        Debug.Log("GetLevelResConfig");
        return onlineRequest.GetLevelResConfig();
    }

    public void LevelResClear()
    {
        onlineRequest.Clear();
    }

    public void LevelResRevert()
    {
        onlineRequest.Revert();
    }

    public int GetConfigPosCount()
    {
        return onlineRequest.GetConfigPosCount();
    }

    public ListType GetCurrentListType()
    {
        return onlineList.GetCurrentListType();
    }

    /// <summary>
    /// A null type is passed through to OnlineList unchanged.
    /// </summary>
    public ListModel GetListData(ListType? type = null)
    {
        return onlineList.GetListData(type);
    }

    public void SetListData(ListType type, BasePhotoList list)
    {
        onlineList.SetListData(type, list);
    }

    public void AddFeedModels(ListType type, List<PhotoFeedModel> list)
    {
        onlineList.AddFeedModels(type, list);
    }

    public void Clear()
    {
        // Replaces only the list state; the request state is reset separately by LevelResClear.
        onlineList = new OnlineList();
    }
}

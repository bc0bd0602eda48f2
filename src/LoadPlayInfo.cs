/*
 * Fetches a level's play info by id, parses it into a level resource config, registers that config
 * with the online game manager and requests every picture asset it lists. Success and
 * cache-restore responses take the same parse path, and a missing config or an API error calls the
 * stored failure callback. The completion callback goes to each picture request, so it can be
 * called once per picture.
 */
using System;
using DG.Tweening;
using UnityEngine;
using SimpleJSON;
using Utils;

public class LoadPlayInfo
{
    private GameObject gameObject;
    private Action onCompleted;
    private Action onFail;
    private MonoBehaviour mono;
    private string levelId;
    public LoadPlayInfo(GameObject gameObject, MonoBehaviour mono)
    {
        this.gameObject = gameObject;
        this.mono = mono;
    }

    public void LoadInfo(string id, Action OnCompleted, Action OnFail)
    {
        levelId = id;
        this.onCompleted = OnCompleted;
        this.onFail = OnFail;
        ApiPlayInfo apiPlayInfo = new ApiPlayInfo(gameObject);
        apiPlayInfo.OnError = this.OnError;
        apiPlayInfo.OnSuccess = this.OnSuccess;
        apiPlayInfo.OnCacheRestore = this.OnCacheRestore;
        apiPlayInfo.Request(id);
    }
    void OnSuccess(string data)
    {
        Debug.Log(data);
        LoadInfo(data);
    }
    void OnError(string error)
    {
        if (onFail != null)
            onFail.Invoke();
    }
    void OnCacheRestore(string data)
    {
        Debug.Log(data);
        LoadInfo(data);
    }
    /// <summary>
    /// Takes JSON text, not an id; the public LoadInfo must run first, since it stores levelId and
    /// the callbacks used here.
    /// </summary>
    void LoadInfo(string data)
    {
        JSONNode node = JSON.Parse(data);
        LevelResConfig levelResConfig = LevelResConfig.Parse(node["data"]);
        if (null == levelResConfig)
        {
            OnError("OnError");
            return;
        }
        levelResConfig.LevelId = levelId;
        OnlineGameManager.Instance.SetLevelResConfig(levelResConfig);


        //请求图片资源
        for (int i = 0; i < levelResConfig.Pictures.Count; i++)
        {
            LoadAssetManager.Instance.RequestPicAsset(levelResConfig, mono, i, onCompleted, onFail);
        }
    }
}

/*
 * Loads competitor avatars into UI Images and keeps one sprite per Competitor so that later
 * requests skip the download. Downloads run as coroutines on a MonoBehaviour the caller provides.
 * UserInfo lazily builds a fixed default Competitor.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine.Networking;
using System;

public class MatchInfoManager : Singleton<MatchInfoManager>
{
    //防止重复性的查找
    private Dictionary<Competitor, Sprite> ComparerPhoto;

    private Competitor userInfo;

    private BattleUsersInfo battleUsersInfo;

    private string[] ids;


    public MatchInfoManager()
    {
        Init();
        ComparerPhoto = new Dictionary<Competitor, Sprite>();
    }


    public BattleUsersInfo BattleUsersInfo
    {
        get
        {
            return battleUsersInfo;
        }
    }

    public Competitor UserInfo
    {
        get
        {
            if (userInfo == null)
            {
                userInfo = new Competitor()
                {
                    ID = "00001",
                    Name = "TESTUSER",
                    Avatar = "http://beebom.com/wp-content/uploads/2016/01/Reverse-Image-Search-Engines-Apps-And-Its-Uses-2016.jpg"
                };
            }

            return userInfo;
        }
    }

    private void Init()
    {
    }

    public void LoadInfo(Image image, Competitor competitor, MonoBehaviour mono, System.Action callback = null)
    {
        Sprite sprite;
        // Keys are compared as the Competitor type defines equality. A hit sets the sprite and
        // runs the callback synchronously.
        if (ComparerPhoto.TryGetValue(competitor, out sprite))
        {
            image.sprite = sprite;
            if (callback != null)
            {
                callback();
            }
        }
        else
        {
            RequestInfo(image, competitor, mono, callback);
        }
    }

    /// <summary>
    /// Always downloads and does not check the cache.
    /// </summary>
    public void RequestInfo(Image image, Competitor competitor, MonoBehaviour mono, System.Action callback = null)
    {
        mono.StartCoroutine(LoadPhoto(image, competitor, callback));
    }

    //获取玩家的头像
    private IEnumerator LoadPhoto(Image image, Competitor competitor, System.Action callback = null)
    {
        UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(competitor.Avatar);
        yield return uwr.SendWebRequest();

        // On failure only the error is logged; the image keeps its sprite and the callback does
        // not run.
        if (uwr.isNetworkError || uwr.isHttpError)
        {
            Debug.Log(uwr.error);
        }
        else
        {
            Texture2D texture2D = DownloadHandlerTexture.GetContent(uwr);

            // The sprite covers the whole texture, with its pivot at the bottom-left corner.
            Sprite sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), Vector2.zero);
            image.sprite = sprite;

            // Only the first sprite for a competitor is cached, so repeated downloads do not
            // throw.
            if (!ComparerPhoto.ContainsKey(competitor))
            {
                ComparerPhoto.Add(competitor, sprite);
            }

            if (callback != null)
            {
                callback();
            }
        }
        uwr.Dispose();
    }
}

/*
 * Shows the signed-in player's picture in a top bar. Start reads the login user, and the picture
 * loads only when a user with a non-empty picture address exists.
 */
using UnityEngine;
using LitJson;
using DG.Tweening;
using System;

public class BaseFeedTopBar : MonoBehaviour
{
    public Action jumpCallBack;
    public WebImage profilePicture;
    protected UserInfo userInfo;
    public BaseFeedTopBar()
    {
    }

    protected virtual void Start()
    {
        SetProfiles();
    }
    /// <summary>
    /// Public, so it can be called again to reload the user and picture.
    /// </summary>
    public void SetProfiles()
    {
        userInfo = LoginHelper.GetLoginUserInfo();
        DownloadProfilePicture();
    }
    protected virtual void DownloadProfilePicture()
    {
        if (userInfo != null && !string.IsNullOrEmpty(userInfo.Picture))
        {
            LoadUserInfo();
        }
    }
    protected virtual void LoadUserInfo()
    {
        profilePicture.SetWebSprite(userInfo.Picture);
    }
}

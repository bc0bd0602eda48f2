/*
 * Keeps the signed-in user on the device (PlayerPrefs, as JSON) and the staff upload accounts.
 * An upload user is a signed-in user whose id is in UploadUserIDs; SpecifyUserId is the staff
 * category account an upload user posts under.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public static class LoginHelper
{
    const string UserInfoKey = "login_user_info";

    public const string UserLife = "2";
    public const string UserMan = "3";
    public const string UserWomen = "4";
    public const string UserCartoon = "5";
    public const string UserSpoof = "6";
    public const string UserSport = "7";
    public const string UserGame = "8";

    public static List<string> UploadUserIDs = new List<string>();

    public static string SpecifyUserId { get; set; }

    public static bool isUploadUser
    {
        get
        {
            UserInfo userInfo = GetLoginUserInfo();
            return userInfo != null && UploadUserIDs.Contains(userInfo.Id);
        }
    }

    public static UserInfo GetLoginUserInfo()
    {
        string data = PlayerPrefs.GetString(UserInfoKey, string.Empty);
        if (string.IsNullOrEmpty(data))
        {
            return null;
        }
        JSONNode json = JSONNode.Parse(data);
        return new UserInfo
        {
            Id = json["id"],
            Name = json["name"],
            Picture = json["picture"],
            ThirdPartyUserId = json["thirdPartyUserId"],
            FirstName = json["firstName"],
            LastName = json["lastName"],
            Email = json["email"],
            AuthType = (AuthType)json["authType"].AsInt
        };
    }

    public static void SaveUserInfo(UserInfo userInfo)
    {
        JSONObject json = new JSONObject();
        json.Add("id", userInfo.Id);
        json.Add("name", userInfo.Name);
        json.Add("picture", userInfo.Picture);
        json.Add("thirdPartyUserId", userInfo.ThirdPartyUserId);
        json.Add("firstName", userInfo.FirstName);
        json.Add("lastName", userInfo.LastName);
        json.Add("email", userInfo.Email);
        json.Add("authType", (int)userInfo.AuthType);
        PlayerPrefs.SetString(UserInfoKey, json.ToString());
        PlayerPrefs.Save();
    }

    public static bool IsLoggedIn()
    {
        return GetLoginUserInfo() != null;
    }

    public static bool IsLoggedIn(AuthType authType)
    {
        UserInfo userInfo = GetLoginUserInfo();
        return userInfo != null && userInfo.AuthType == authType;
    }

    /// <summary>
    /// Forgets the saved user; a Facebook user is also signed out of Facebook through the
    /// FacebookLogin on the given GameObject.
    /// </summary>
    public static void Logout(GameObject gameObject)
    {
        if (IsLoggedIn(AuthType.Facebook))
        {
            FacebookLogin.Instance(gameObject).Logout();
        }
        PlayerPrefs.DeleteKey(UserInfoKey);
        PlayerPrefs.Save();
    }
}

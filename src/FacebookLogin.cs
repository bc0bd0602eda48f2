/*
 * Signs in with Facebook: initialises the SDK if needed, logs in with read permissions, then reads
 * the profile (id, names, email, picture) into a UserInfo for the game's own login.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Component that runs the SDK sign-in chain: Login, then OnInit, OnLoginResult and
/// OnProfileResult, ending in OnLoginSuccess or, through Fail, in OnLoginFail.
/// </summary>
public class FacebookLogin : MonoBehaviour
{
    public Action<UserInfo> OnLoginSuccess { get; set; }

    public Action<string> OnLoginFail { get; set; }

    /// <summary>
    /// Returns the FacebookLogin already on the GameObject or adds one, so repeated calls share one
    /// component and its callbacks.
    /// </summary>
    public static FacebookLogin Instance(GameObject gameObject)
    {
        FacebookLogin login = gameObject.GetComponent<FacebookLogin>();
        if (login == null)
        {
            login = gameObject.AddComponent<FacebookLogin>();
        }
        return login;
    }

    public void Login()
    {
        // Initialises the SDK only once; OnInit runs either as the init callback or at once when
        // the SDK is already initialised.
        if (!FB.IsInitialized)
        {
            FB.Init(OnInit);
        }
        else
        {
            OnInit();
        }
    }

    public void Logout()
    {
        if (FB.IsLoggedIn)
        {
            FB.LogOut();
        }
    }

    void OnInit()
    {
        FB.LogInWithReadPermissions(new List<string> { "public_profile", "email" }, OnLoginResult);
    }

    void OnLoginResult(ILoginResult result)
    {
        // An error is checked before a cancel; a cancel is reported as the string "cancelled".
        if (!string.IsNullOrEmpty(result.Error))
        {
            Fail(result.Error);
        }
        else if (result.Cancelled)
        {
            Fail("cancelled");
        }
        else
        {
            FB.API("/me?fields=id,first_name,last_name,email,picture", Facebook.Unity.HttpMethod.GET, OnProfileResult);
        }
    }

    void OnProfileResult(IGraphResult result)
    {
        if (!string.IsNullOrEmpty(result.Error))
        {
            Fail(result.Error);
            return;
        }
        IDictionary<string, object> profile = result.ResultDictionary;
        UserInfo userInfo = new UserInfo
        {
            AuthType = AuthType.Facebook,
            ThirdPartyUserId = Field(profile, "id"),
            FirstName = Field(profile, "first_name"),
            LastName = Field(profile, "last_name"),
            Email = Field(profile, "email"),
            Picture = Field(profile, "picture")
        };
        // The profile is handed on only when a success callback is set; otherwise it is dropped.
        if (OnLoginSuccess != null)
        {
            OnLoginSuccess(userInfo);
        }
    }

    void Fail(string error)
    {
        Debug.Log("Facebook login fail: " + error);
        if (OnLoginFail != null)
        {
            OnLoginFail(error);
        }
    }

    /// <summary>
    /// Returns the value stored under key when it is a string, otherwise null, and also null when
    /// the key is absent.
    /// </summary>
    static string Field(IDictionary<string, object> profile, string key)
    {
        object value;
        return profile.TryGetValue(key, out value) ? value as string : null;
    }
}

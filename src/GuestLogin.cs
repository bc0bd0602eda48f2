/*
 * Signs in as a guest: there is nothing to ask, so Login hands back a guest UserInfo at once and
 * the server makes the guest account.
 */
using System;
using UnityEngine;

public class GuestLogin : MonoBehaviour
{
    public Action<UserInfo> OnLoginSuccess { get; set; }

    public static GuestLogin Instance(GameObject gameObject)
    {
        GuestLogin login = gameObject.GetComponent<GuestLogin>();
        if (login == null)
        {
            login = gameObject.AddComponent<GuestLogin>();
        }
        return login;
    }

    public void Login()
    {
        if (OnLoginSuccess != null)
        {
            OnLoginSuccess(new UserInfo { AuthType = AuthType.Guest });
        }
    }
}

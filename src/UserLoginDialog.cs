/*
 * Shows a login dialog whose Facebook and Guest buttons run a UserLogin with the loading indicator
 * on. The dialog closes on either result, and only after closing does it pass the result to the
 * callbacks that Open stored in its context.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class UserLoginDialogContext : DialogContext
{
    public Action<UserInfo> OnLoginSuccess { get; set; }

    public Action<string> OnLoginFail { get; set; }
}

public class UserLoginDialog : Dialog<UserLoginDialogContext>
{
    /// <summary>
    /// The success and failure callbacks are carried in the dialog context, and the dialog is shown
    /// by its name.
    /// </summary>
    public static void Open(Action<UserInfo> onLoginSuccess,
        Action<string> onLoginFail = null)
    {
        var context = new UserLoginDialogContext
        {
            OnLoginSuccess = onLoginSuccess,
            OnLoginFail = onLoginFail,
        };
        DialogUtil.ShowDialogWithContext("UserLoginDialog", context);
    }

    public void OnFacebookBtnClick()
    {
        SoundManager.ClickSound();
        Login(AuthType.Facebook);
        PlatformUtils.ReportEvent("online", "login_dialog", "fb");
    }

    public void OnGuestBtnClick()
    {
        SoundManager.ClickSound();
        Login(AuthType.Guest);
        PlatformUtils.ReportEvent("online", "login_dialog", "guest");
    }

    void Login(AuthType authType)
    {
        // The UserLogin is created as a child of the dialog, and its results are routed to the
        // dialog's own handlers.
        var login = UserLogin.Instantiate(gameObject.transform);
        login.OnLoginSuccess = userInfo =>
        {
            OnLoginSuccess(userInfo);
        };
        login.OnLoginFail = error =>
        {
            OnLoginFail(error);
        };
        login.Login(authType, true);
    }

    public void OnLoginSuccess(UserInfo userInfo)
    {
        // The caller's callback runs in the close completion, once the dialog has closed; a null
        // callback is skipped.
        Close(() =>
        {
            if (dialogContext.OnLoginSuccess != null)
            {
                dialogContext.OnLoginSuccess(userInfo);
            }
        });
    }

    public void OnLoginFail(string error)
    {
        // The failure callback is optional in Open, so it may be null and is then skipped.
        Close(() =>
        {
            if (dialogContext.OnLoginFail != null)
            {
                dialogContext.OnLoginFail(error);
            }
        });
    }
}

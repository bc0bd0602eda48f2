/*
 * Runs a user login in two stages. A Facebook or Guest provider login supplies a UserInfo, and
 * ApiUserLogin then registers it with the game server. A successful server reply fills the id,
 * picture and name into the UserInfo, saves it through LoginHelper and raises OnLoginSuccess.
 * Failures from the Facebook provider or from the server go to OnFail, which raises OnLoginFail
 * and shows an error message. Analytics events are reported at each stage.
 */
using System;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;
/*
     USAGE:
     UserLogin login = UserLogin.Instantiate(transform);
     login.OnLoginSuccess = (UserInfo userInfo) =>
     {
     };
     login.OnLoginFail = (string error) =>
     {
     };
     login.Login(AuthType.Facebook, true);
     */

public class UserLogin : MonoBehaviour
{
    protected UserInfo userInfo;

    public Action<UserInfo> OnLoginSuccess { get; set; }

    public Action<string> OnLoginFail { get; set; }

    bool isShowLoading;

    /// <summary>
    /// Builds a UserLogin from its prefab under the given parent and returns the component.
    /// </summary>
    public static UserLogin Instantiate(Transform parent)
    {
        var prefab = Resources.Load<GameObject>("Prefabs/UserLogin");
        prefab = Instantiate(prefab, parent);
        return prefab.GetComponent<UserLogin>();
    }

    /// <summary>
    /// When Facebook is not logged in, starts a login and returns false at once; the result arrives
    /// later through the callbacks.
    /// </summary>
    public virtual bool CheckIsLogin()
    {
        if (!LoginHelper.IsLoggedIn(AuthType.Facebook))
        {
            Login(AuthType.Facebook);
            return false;
        }
        return true;
    }

    public void Login(AuthType authType = AuthType.Guest, bool isShowLoading = false)
    {
        PlatformUtils.ReportEvent("user", "login", "type_" + (int)authType);
        this.isShowLoading = isShowLoading;
        // Only Facebook and Guest start a login; any other type just reports the event and stores
        // the loading flag.
        if (authType == AuthType.Facebook)
        {
            PlatformUtils.ReportEvent("user", "fb_login", "start");
            var login = FacebookLogin.Instance(gameObject);
            login.OnLoginSuccess = userInfo =>
            {
                PlatformUtils.ReportEvent("user", "fb_login", "success");
                LoginInternal(userInfo);
            };
            login.OnLoginFail = msg =>
            {
                OnFail(msg);
                PlatformUtils.ReportEvent("user", "fb_login", "fail_" + msg);
            };
            login.Login();
        }
        else if (authType == AuthType.Guest)
        {
            var login = GuestLogin.Instance(gameObject);
            login.OnLoginSuccess = userInfo =>
            {
                LoginInternal(userInfo);
            };
            login.Login();
        }
    }

    void LoginInternal(UserInfo userInfo)
    {
        // Kept so that OnSuccess can fill in the fields from the server reply.
        this.userInfo = userInfo;
        if (isShowLoading)
            LoadingDialog2.StartLoading();

        var apiUserLogin = new ApiUserLogin(gameObject);
        apiUserLogin.OnSuccess = OnSuccess;
        apiUserLogin.OnError = OnFail;
        apiUserLogin.Request(userInfo);
    }

    public void OnSuccess(string data)
    {
        // Reads the userId, profileUrl and userNick fields under data in the reply.
        var json = JSONNode.Parse(data);
        var userData = json["data"];
        userInfo.Id = userData["userId"];
        userInfo.Picture = userData["profileUrl"];
        userInfo.Name = userData["userNick"];
        LoginHelper.SaveUserInfo(userInfo);
        LoadingDialog2.EndLoading(false);

        if (OnLoginSuccess != null)
        {
            OnLoginSuccess(userInfo);
        }
        PlatformUtils.ReportEvent("user", "login", "success");
    }

    public void OnFail(string error)
    {
        LoadingDialog2.EndLoading(false);
        if (OnLoginFail != null)
        {
            OnLoginFail(error);
        }
        PlatformUtils.ReportEvent("user", "login", "fail");
        // The error message is shown after the OnLoginFail callback has run.
        ErrorMsgDialog.ShowMsg("Login fail, please try again!");
    }
}

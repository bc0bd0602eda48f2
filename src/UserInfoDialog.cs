/*
 * Shows the signed-in user's picture and name. Logging out here closes the dialog and hands off
 * through the top bar's jumpCallBack, as the top bar's own logout does.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UserInfoDialog : Dialog<UserInfoDialogContext>
{
    [SerializeField] WebImage avatar;
    [SerializeField] Text userName;

    public static void Open(Action jumpCallBack)
    {
        DialogUtil.ShowDialogWithContext("UserInfoDialog", new UserInfoDialogContext
        {
            JumpCallBack = jumpCallBack
        });
    }

    public override void Show()
    {
        base.Show();
        UserInfo userInfo = LoginHelper.GetLoginUserInfo();
        if (userInfo != null)
        {
            userName.text = userInfo.Name;
            avatar.SetWebSprite(userInfo.Picture);
        }
    }

    public void OnLogoutClick()
    {
        SoundManager.ClickSound();
        LoginHelper.Logout(gameObject);
        Close(() =>
        {
            if (dialogContext.JumpCallBack != null)
            {
                dialogContext.JumpCallBack();
            }
        });
    }
}

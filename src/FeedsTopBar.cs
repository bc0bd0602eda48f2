/*
 * Top bar for the feeds screen. Back plays a click and returns home. The user-info button asks the
 * user to log in first through a dialog and then runs the same jump as an already logged-in user.
 */
using UnityEngine;
using UnityEngine.UI;

public class FeedsTopBar : BaseFeedTopBar
{
   
    /// <summary>
    /// Overridden to do nothing, so the call after login has no effect on this bar.
    /// </summary>
    protected override void DownloadProfilePicture()
    {
    }

    public void OnBackClick()
    {
        SoundManager.ClickSound();
        SceneNavigator.GoHome();
    }
    
    public void OnUserInfoBtnClick()
    {
        SoundManager.ClickSound();
        if (!LoginHelper.IsLoggedIn())
        {
            UserLoginDialog.Open((userInfo) =>
            {
                this.userInfo = userInfo;
                DownloadProfilePicture();
                JumpPage();
            });
        }
        else
        {
            JumpPage();
        }
    }

    private void JumpPage()
    {
        if (jumpCallBack != null)
        {
            jumpCallBack();
        }
        
        // The event is reported even when no jumpCallBack is set.
        PlatformUtils.ReportEvent("online", "home", "user_center");
    }
    
}

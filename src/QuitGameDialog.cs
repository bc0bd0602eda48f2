/*
 * Confirms leaving a level at the cost of one heart: quitting consumes the heart and goes to the
 * chapter list or home as TargetAction says, while cancel and close just dismiss the dialog.
 */
using UnityEngine;

public class QuitGameDialogContext : DialogContext
{
    public QuitGameTargetType TargetAction {get;set;}
}

public class QuitGameDialog : Dialog<QuitGameDialogContext>
{
    public QuitGameDialog()
    {
        
    }

    public void OnQuitGameClick()
    {
        WalletManager.Instance.ConsumeHeart();
        // Any target other than GoToList leads home.
        if(this.dialogContext.TargetAction == QuitGameTargetType.GoToList)
        {
            SceneNavigator.GotoChapterList(false);
        }
        else
        {
            SceneNavigator.GoHome();
        }
        FirebaseAnalyticsUtil.recordUserBehavior("Lose_live_quit");
    }

    public void OnCancleClicked()
    {
        FirebaseAnalyticsUtil.recordUserBehavior("Lose_live_cancel");
        Close();
    }

    public void OnCloseClicked()
    {
        FirebaseAnalyticsUtil.recordUserBehavior("Lose_live_close");
        Close();
    }

    public override void Close()
    {
        // Each dismissal through Close() raises the game-resume event, so play continues after
        // cancel or close.
        base.Close(() =>
        {
            GameEvents.GameResumeEvent.Invoke();
        }, true);
    }
}

/*
 * Exit confirmation: quitting calls Application.Quit, going back closes the dialog, and analytics
 * events tell these two apart from any other close.
 */
using UnityEngine;
using UnityEngine.UI;


public class QuitDialog : Dialog
{
    public Button btnQuit;
    public Button btnBack;
	private bool isBackClicked;
	
    /// <summary>
    /// Listeners are added on Show and removed on destroy.
    /// </summary>
    public override void Show()
    {
        base.Show();

        btnQuit.onClick.AddListener(OnQuitClick);
        btnBack.onClick.AddListener(OnBackClick);
    }

    private void OnDestroy()
	{
		btnQuit.onClick.RemoveListener(OnQuitClick);
        btnBack.onClick.RemoveListener(OnBackClick);
    }

    private void OnQuitClick()
    {
        Application.Quit();
		FirebaseAnalyticsUtil.recordUserBehavior("Exit_yes");
    }
    
    private void OnBackClick()
    {
		isBackClicked = true;
        Close();
		FirebaseAnalyticsUtil.recordUserBehavior("Exit_no");
    }

	public override void Close()
	{
		base.Close();
		// isBackClicked keeps a back tap from also being recorded as a close.
		if (!isBackClicked)
		{
			FirebaseAnalyticsUtil.recordUserBehavior("Exit_close");
		}
	}
}

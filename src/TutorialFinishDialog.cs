/*
 * End-of-tutorial dialog: ShowDialog clears the online_first_editor flag before opening it. Show
 * stops online music unless music is muted, and OK or the back key goes to the photo editor.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialFinishDialog : Dialog
{
    [SerializeField]
    private Button okBtn;

    public static void ShowDialog()
    {
        CPlayerPrefs.SetBool("online_first_editor", false);
        DialogUtil.ShowDialog("TutorialFinishDialog");
    }

    public override void Show()
    {
        base.Show();
        if (!CPlayerPrefs.GetBool("is_quiet_music", false))
        {
            SoundManager.StopOnlineMusic();
        }
    }

    void Start()
    {
        okBtn.onClick.AddListener(OnOkClick);
    }

    public void OnOkClick()
    {
        SoundManager.ClickSound();
        SceneNavigator.GotoPhotoEditor();
    }

    protected override bool HandleBackEvent()
    {
        OnOkClick();
        return true;
    }
}

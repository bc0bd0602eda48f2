/*
 * Dialog where the player types a level id. Seek sets the online type to CommonLevle and passes
 * the typed text to the photo battle navigation; Close only closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class SeekLevelDialog : Dialog
{
    [SerializeField]
    private InputField levelIdInput;
    [SerializeField]
    private Button seekBtn, closeBtn;

    public static void ShowDialog()
    {
        DialogUtil.ShowDialog("SeekLevelDialog");
    }

    void Start()
    {
        seekBtn.onClick.AddListener(OnSeekClick);
        closeBtn.onClick.AddListener(OnCloseClick);
    }

    public void OnSeekClick()
    {
        SoundManager.ClickSound();
        Singleton<OnlineGameManager>.Instance.SetOnlineType(OnlineType.CommonLevle);
        SceneNavigator.GotoPhotoBattle(levelIdInput.text, this);
    }

    public void OnCloseClick()
    {
        Close();
    }
}

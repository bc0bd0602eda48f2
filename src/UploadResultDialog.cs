/*
 * Shows the outcome of an upload: ShowResult stores the config, error text and retry action in
 * static fields before opening the dialog, and Show reads them back. A null or empty error means
 * success and shows the two textures; otherwise the error text is shown. OK goes to battle main,
 * Retry closes and then runs the stored action, and Close only closes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UploadResultDialog : Dialog
{
    [SerializeField]
    private GameObject successPanel, failPanel;
    [SerializeField]
    private RawImage upPicture, downPicture;
    [SerializeField]
    private Text errorText;
    [SerializeField]
    private Button okBtn, retryBtn, closeBtn;

    private static LevelResConfig levelResConfig;
    private static string errorMsg;
    private static Action OnRetry;

    public static void ShowResult(LevelResConfig config, string error, Action onRetry = null)
    {
        levelResConfig = config;
        errorMsg = error;
        OnRetry = onRetry;
        DialogUtil.ShowDialog("UploadResultDialog");
    }

    public override void Show()
    {
        base.Show();
        bool success = string.IsNullOrEmpty(errorMsg);
        successPanel.SetActive(success);
        failPanel.SetActive(!success);
        if (success)
        {
            // On success Textures needs at least two entries: index 0 goes to the top picture and
            // index 1 to the bottom.
            upPicture.texture = levelResConfig.Textures[0];
            downPicture.texture = levelResConfig.Textures[1];
        }
        else
        {
            errorText.text = errorMsg;
        }
    }

    void Start()
    {
        okBtn.onClick.AddListener(OnOkClick);
        retryBtn.onClick.AddListener(OnRetryClick);
        closeBtn.onClick.AddListener(OnCloseClick);
    }

    public void OnOkClick()
    {
        SoundManager.ClickSound();
        SceneNavigator.GotoBattleMain();
    }

    public void OnRetryClick()
    {
        Close(() =>
        {
            if (OnRetry != null)
            {
                OnRetry();
            }
        });
    }

    public void OnCloseClick()
    {
        Close();
    }
}

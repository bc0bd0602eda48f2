/*
 * Confirmation dialog opened through a static entry point that parks the caller's callback in a
 * static field. Only the send button runs that callback, and it runs after the close finishes; the
 * close and cancel buttons just dismiss the dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AffirmSendDialog : Dialog
{
    // ------------------------------ Field ------------------------------
    [SerializeField]
    private Button sendBtn;
    [SerializeField]
    private Button closeBtn;
    [SerializeField]
    private Button cancelBtn;
    /// <summary>
    /// Static, so each ShowDialog call overwrites the previous caller's callback, and nothing
    /// clears it after use.
    /// </summary>
    private static System.Action OnCompleted;

    // ------------------------------ Method ------------------------------
    public static void ShowDialog(System.Action onCompleted)
    {
        OnCompleted = onCompleted;
        DialogUtil.ShowDialog("AffirmSendDialog");
    }

    private void Start()
    {
        sendBtn.onClick.AddListener(OnSendClick);
        closeBtn.onClick.AddListener(OnCloseClick);
        cancelBtn.onClick.AddListener(OnCancelClick);
    }
    private void OnSendClick()
    {
        OnSend();
    }

    private void OnSend()
    {
        Close(() =>
        {
            if (OnCompleted != null)
            {
                OnCompleted();
            }
        });
    }

    private void OnCloseClick()
    {
        Close();
    }
    private void OnCancelClick()
    {
        Close();
    }
}

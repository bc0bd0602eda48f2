/*
 * Shows one uploading dialog through a static reference: StartLoading does nothing while a
 * reference is held. EndLoading either destroys the GameObject at once or calls Close, then clears
 * the reference so the next StartLoading opens a new dialog.
 */
using UnityEngine;

public class UploadingDialog : Dialog
{
    private static UploadingDialog loadingPanel;

    public static void StartLoading()
    {
        if (loadingPanel != null)
        {
            return;
        }
        Dialog dialog = DialogUtil.ShowDialog("UploadingDialog");
        loadingPanel = dialog as UploadingDialog;
    }

    public static void EndLoading(bool atOnce = false)
    {
        if (loadingPanel != null)
        {
            if (atOnce)
            {
                Destroy(loadingPanel.gameObject);
                loadingPanel = null;
            }
            else
            {
                loadingPanel.Close(null, false);
                loadingPanel = null;
            }
        }
    }

    protected override bool HandleBackEvent()
    {
        return true;
    }
}

/*
 * Connection failure dialog guarded by a static flag so only one is requested at a time. Retry
 * closes it and runs the caller's callback. Close navigates to the battle main scene unless the
 * active scene name already contains BattleMain.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ConnectionFailedDialogContext : DialogContext
{
    public System.Action onCompleted;
}

public class ConnectionFailedDialog : Dialog<ConnectionFailedDialogContext>
{
    [SerializeField]
    private Button closeBtn;
    [SerializeField]
    private Button retryBtn;

    /// <summary>
    /// Set when a dialog is requested and cleared on retry and in OnDestroy; while it is set,
    /// further ShowDialog calls are ignored along with their callbacks.
    /// </summary>
    static bool isShowing = false;

    public static void ShowDialog(System.Action onCompleted)
    {
        if (!isShowing)
        {
            isShowing = true;
            DialogUtil.ShowDialogWithContext<ConnectionFailedDialogContext>("ConnectionFailedDialog", new ConnectionFailedDialogContext()
            {
                onCompleted = onCompleted
            });
        }
    }
       
    // Use this for initialization
    void Start()
    {
        closeBtn.onClick.AddListener(() =>
        {
            Close();
            string sceneName = SceneManager.GetActiveScene().name;
            if (!sceneName.Contains("BattleMain"))
            {
                SceneNavigator.GotoBattleMain();
            }
        });
        retryBtn.onClick.AddListener(() =>
        {
            Close();
            isShowing = false;
            if (dialogContext.onCompleted != null)
            {
                dialogContext.onCompleted();
            }
        });
    }

    private void OnDestroy()
    {
        isShowing = false;
    }
}

/*
 * Same loading flow as the panel version but opening the dialog named LoadingDialog: a timed show
 * closes itself and then runs the callback, while StartLoading keeps one shared instance that
 * EndLoading destroys or closes and forgets. Repeat StartLoading calls are ignored while an
 * instance exists, and back presses are swallowed.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections;

public class LoadingDialog2 : Dialog
{
    /// <summary>
    /// Set only by StartLoading and cleared by EndLoading.
    /// </summary>
    private static LoadingDialog2 loadingPanel;

    /**************************************
     * static methodf
     * **********************************/
    public static void ShowDialog(float dismissTime, Action dismissCallback)
    {
        Dialog dialog = DialogUtil.ShowDialog ("LoadingDialog");
        LoadingDialog2 panel = dialog as LoadingDialog2;
        panel.StartAutoDismiss (dismissTime, dismissCallback);
    }

    public static void StartLoading() {
        if (loadingPanel != null) {
            return;
        }
        Dialog dialog = DialogUtil.ShowDialog ("LoadingDialog");
        loadingPanel = dialog as LoadingDialog2;
    }

    public static void EndLoading(bool atOnce = false) {
        if (loadingPanel != null) {
            if (atOnce) {
                Destroy(loadingPanel.gameObject);
                loadingPanel = null;
            } else {
                // Closes with no callback and false as the second argument, unlike the
                // parameterless Close in the timed path.
                loadingPanel.Close(null, false);
                loadingPanel = null;
            }

        }
    }

    /*********************************************
     * protected method
     *********************************************/
    protected override bool HandleBackEvent () 
    {
        return true;
    }

    /***********************************************
     * private method
     ***********************************************/
    void StartAutoDismiss (float dismissTime, Action dismissCallback)
    {
        StartCoroutine (AutoDismiss (dismissTime, dismissCallback));
    }

    IEnumerator AutoDismiss (float dismissTime, Action dismissCallback)
    {
        yield return new WaitForSeconds (dismissTime);

        Close ();

        // A null callback is allowed and simply skipped.
        if (dismissCallback != null) {
            dismissCallback ();
        }
    }


}

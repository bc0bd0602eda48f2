/*
 * Shows a message dialog: ShowMsg wraps the text in a context and opens the dialog by name, and
 * Show copies that text into the label.
 */
using UnityEngine;
using UnityEngine.UI;

public class ErrorMsgDialogContext : DialogContext {
    public string Msg { get; set;}
}

public class ErrorMsgDialog : Dialog<ErrorMsgDialogContext>
{
    public Text txtMessage;

    public static void ShowMsg(string message)
    {
        DialogUtil.ShowDialogWithContext<ErrorMsgDialogContext> (
            "ErrorMsgDialog", new ErrorMsgDialogContext () { Msg = message }
        );
    }

    public override void Show ()
    {
        base.Show ();
        txtMessage.text = dialogContext.Msg;
    }
}

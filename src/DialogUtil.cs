/*
 * Loads dialog prefabs by name from Resources under "Dialogs/", instantiates them and shows them.
 * It returns null when the name is empty or no prefab loads.
 */
using UnityEngine;

public static class DialogUtil
{
    public static Dialog ShowDialog(string dialogName)
    {
        var dialog = CreateDialog(dialogName);
        if (null != dialog)
        {
            dialog.Show();
        }

        return dialog;
    }

    public static Dialog ShowDialogWithContext<T>(string dialogName, T context) where T : DialogContext
    {
        // If the instance is not a Dialog<T>, the cast gives null and nothing is shown, though the
        // instance has already been created.
        Dialog<T> dialog = CreateDialog(dialogName) as Dialog<T>;
        if (null != dialog)
        {
            dialog.ShowWithContext(context);
        }

        return dialog;
    }

    public static Dialog CreateDialog(string dialogName)
    {
        if (string.IsNullOrEmpty(dialogName))
        {
            return null;
        }

        Dialog res = Resources.Load<Dialog>("Dialogs/" + dialogName);
        if (res != null)
        {
            return Object.Instantiate(res);
        }

        return null;
    }
}

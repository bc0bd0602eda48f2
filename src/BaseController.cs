/*
 * Routes the Escape key, which is the back button on Android. An open dialog closes first, and
 * only if none closes does the subclass's HandleBackEvent run.
 */
using UnityEngine;

public class BaseController : MonoBehaviour
{
    /// <summary>
    /// Subclasses that override Update must call base.Update, or Escape stops working.
    /// </summary>
    protected virtual void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBackPressed();
        }
    }

    private void OnBackPressed()
    {
        if (Dialog.TryCloseDialog())
        {
            return;
        }

        if (HandleBackEvent())
        {
            return;
        }
    }

    /// <summary>
    /// Returns true when the subclass handled back; the default handles nothing.
    /// </summary>
    protected virtual bool HandleBackEvent()
    {
        return false;
    }
}

/*
 * Collects level feedback: Show fills the name from saved prefs, and submit saves the name, sends
 * the text only when it is not empty, closes and thanks the player. Both close paths invoke the
 * game resume event.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FeedbackDialogContext : DialogContext {

    public FeedbackDialogContext(string levelId) {
        this.LevelId = levelId;
    }

    public string LevelId { get; set; }

}

public class FeedbackDialog : Dialog<FeedbackDialogContext>
{

    public InputField wordInputField;
    public InputField nameInputField;

    public override void Show() {
        base.Show();

        string name = CPlayerPrefs.GetString("feedback_input_name");
        if (!string.IsNullOrEmpty(name)) {
            nameInputField.text = name;
        }
    }

    public void OnSubmitClicked() {
        string words = wordInputField.text;
        string name = nameInputField.text;

        if (IsInValid(name)) {
            name = string.Empty;
        }

        // The name is saved even when the feedback text is empty and nothing is sent.
        CPlayerPrefs.SetString("feedback_input_name", name);
        CPlayerPrefs.Save();

        if (!IsInValid(words)) {

            FeedbackUtils.Feedback(dialogContext.LevelId, name, words);

        }
        Close();
        TipController.instance.ShowTip("Thank you for your feedback!");
    }

    private bool IsInValid(string text) {
        return string.IsNullOrEmpty(text);
    }

    public void OnCloseClick() {
        Close();
    }

    /// <summary>
    /// Resume is handed to base.Close as a callback, so submit and the close button both resume the
    /// game.
    /// </summary>
    public override void Close() {
        base.Close(() => {
            GameEvents.GameResumeEvent.Invoke();
        }, true);
    }
}

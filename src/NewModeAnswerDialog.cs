/*
 * Shows a dialog that steps through the level's answer texts one at a time. Show spawns the
 * context's answer prefab into the container and keeps its AnswerController, then SetAnswerText
 * fills the label from the current index. OnNextClick moves the index forward only when that
 * controller accepts the step, and wraps back to the first text.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class NewModeAnswerDialog : Dialog<NewModeAnswerDialogContext>
{
    public RectTransform answerContainer;
    public GameObject answerButton;
    public GameObject answerButton_2;
    public GameObject nextBtn;
    public Text answerText;
    private AnswerController answerController;
    /// <summary>
    /// Index into LevelInfo.AnswerText; every Show resets it to 0.
    /// </summary>
    private int startIndex;

    public override void Show()
    {
        base.Show();

        if (dialogContext.AnswerPrefab != null)
        {
            GameObject answerObject = GameObject.Instantiate(dialogContext.AnswerPrefab, answerContainer);
            if (answerObject != null)
                answerController = answerObject.GetComponent<AnswerController>();
        }
        startIndex = 0;
        SetAnswerText();
    }

    public void SetAnswerText()
    {
        // A null, empty or out-of-range text array hides both answer buttons and the next button
        // instead of reading the array.
        if (dialogContext.LevelInfo.AnswerText != null && dialogContext.LevelInfo.AnswerText.Length > 0 && startIndex < dialogContext.LevelInfo.AnswerText.Length)
        {
            answerButton.SetActive(true);
            answerButton_2.SetActive(true);
            answerText.text = dialogContext.LevelInfo.AnswerText[startIndex];
            nextBtn.SetActive(true);
        }
        else
        {
            answerButton.SetActive(false);
            answerButton_2.SetActive(false);
            nextBtn.SetActive(false);   
        }
    }

    protected override float GetBackgroundAlpha()
    {
        return 0.6f;
    }

    public void OnNextClick()
    {
        // With no controller, or when nextAnswer returns false, the index and label stay as they
        // are. Example: with three texts, index 2 advances to 3 and wraps to 0.
        if (answerController != null && answerController.nextAnswer())
        {
            startIndex++;
            if (startIndex >= dialogContext.LevelInfo.AnswerText.Length)
            {
                startIndex = 0;
            }

            SetAnswerText();
        }

    }

    public void OnCloseClick()
    {
        Close();
    }
    protected override bool HandleBackEvent()
    {
        Close();
        return true;
    }
}

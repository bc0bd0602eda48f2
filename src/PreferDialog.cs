/*
 * Asks whether the player liked a level: a like is recorded and thanked with a tip, and a dislike
 * is recorded and leads to the feedback dialog for the same level id.
 */
using UnityEngine;
using UnityEngine.UI;


public class PreferDialogContext : DialogContext
{
	public PreferDialogContext(string levelId)
	{
		LevelId = levelId;
	}
	
	public string LevelId { get; set; }
}

public class PreferDialog : Dialog<PreferDialogContext>
{
    public PreferDialog()
    {
       
    }

    public void OnLikeClick()
    {
        FeedbackUtils.Like(dialogContext.LevelId);
        Close();
        TipController.instance.ShowTip("Thank you for your feedback!");
    }

    public void OnDislikeClick()
    {
        FeedbackUtils.Dislike(dialogContext.LevelId);
        // Calls the two-argument Close directly, so the resume event in the override is not raised
        // on this path.
        Close(() =>
        {
            DialogUtil.ShowDialogWithContext<FeedbackDialogContext>("FeedbackDialog", new FeedbackDialogContext(dialogContext.LevelId));
        }, true);
    }

    public void OnCloseClick()
    {
        Close();
    }

	public override void Close()
	{
		// Every close through Close() raises the game-resume event.
		base.Close(() =>
        {
            GameEvents.GameResumeEvent.Invoke();
        }, true);
	}
}

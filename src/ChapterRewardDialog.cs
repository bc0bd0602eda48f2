/*
 * Grants the end-of-chapter rewards that the context switches on. Each flag both shows its icon in
 * Show and adds its reward when the button is pressed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChapterRewardDialogContext : DialogContext
{
    public bool IsShowHeart { get; set; }
    public bool IsShowHint { get; set; }
    public Action OnCloseAction { get; set; }

    public ChapterRewardDialogContext() : base()
    {

    }
}

public class ChapterRewardDialog : Dialog<ChapterRewardDialogContext>
{
    public GameObject hearts;
    public GameObject hints;

    public override void Show()
    {
        base.Show();
        hearts.SetActive(dialogContext.IsShowHeart);
        hints.SetActive(dialogContext.IsShowHint);
    }

    public void OnRewardBtnClick()
    {
        if (dialogContext.IsShowHeart)
        {
            // Each flag adds a fixed amount: 5 hearts or 2 free hints.
            WalletManager.Instance.AddHearts(5);
        }

        if (dialogContext.IsShowHint)
        {
            UserStrategy.AddFreeHint(2);
        }

        // Close only starts the slide-out, so OnCloseAction runs right away rather than after the
        // dialog is gone.
        Close();

        if (dialogContext.OnCloseAction != null)
        {
            dialogContext.OnCloseAction();
        }
    }
}

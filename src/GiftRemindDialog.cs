/*
 * Shows a gift reminder whose message line carries a time limit in minutes only when the context
 * asks for it. Otherwise the message line is hidden.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GiftRemindDialogContext : DialogContext
{
    public bool isShowDesc;
    /// <summary>
    /// Stays 0 when the one-argument constructor is used, which is meant for contexts without a
    /// description.
    /// </summary>
    public int freeTime;
    
    public GiftRemindDialogContext(bool isShowDesc, int freeTime) : base()
    {
        this.isShowDesc = isShowDesc;
        this.freeTime = freeTime;
    }

    public GiftRemindDialogContext(bool isShowDesc) : base()
    {
        this.isShowDesc = isShowDesc;
    }
}
    
public class GiftRemindDialog : Dialog<GiftRemindDialogContext>
{
    [SerializeField]
    private Image image;
    [SerializeField]
    private Text remindText;
    [SerializeField]
    private Text messageText;
    [SerializeField]
    private Text btnText;
    [SerializeField]
    private Transform dialogContainer;
    [SerializeField]
    public Button claimBtn;
    private Sequence tweener;

    public override void Show()
    {
        base.Show();
        // A missing context is treated the same as isShowDesc being false, so the message line is
        // hidden.
        if (null != dialogContext && dialogContext.isShowDesc)
        {
            // For example, a freeTime of 30 gives "Limit: 30 mins".
            messageText.text = $"Limit: {dialogContext.freeTime} mins";
        }
        else
        {
            messageText.gameObject.SetActive(false);
        }
    }
}

/*
 * Carries the callback that UserInfoDialog runs after it closes on logout.
 */
using System;

public class UserInfoDialogContext : DialogContext
{
    public Action JumpCallBack { get; set; }
}

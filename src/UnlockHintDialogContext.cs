/*
 * Carries the callback the hint dialog runs after a purchase.
 */
using System;

public class UnlockHintDialogContext : DialogContext
{
    public Action OnHintUnlocked { get; set; }
}

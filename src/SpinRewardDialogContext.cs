/// <summary>
/// Options for the spin dialog: show the guide hand, or forbid the second spin.
/// </summary>
public class SpinRewardDialogContext : DialogContext
{
    public bool IsGuideSpin { get; set; }
    public bool DisableSpinAgain { get; set; }
}

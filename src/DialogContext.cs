/// <summary>
/// Dialog context.
/// </summary>
public class DialogContext {

    /// <summary>
    /// Gets the dialog will be show from which part.
    /// </summary>
    /// <value>From.</value>
    public string From { get; protected set; }

    public DialogContext(string from = null) {
        From = from;
    }
}

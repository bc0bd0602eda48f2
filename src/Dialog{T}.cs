/// <summary>
/// Dialog.
/// </summary>
public class Dialog<T> : Dialog where T : DialogContext {

    protected T dialogContext;

    /// <summary>
    /// Shows the with context.
    /// </summary>
    /// <param name="context">Context.</param>
    public void ShowWithContext(T context) {
        SetContext(context);
        Show();
    }

    /// <summary>
    /// Sets the context.
    /// </summary>
    /// <param name="context">Context.</param>
    protected void SetContext(T context) {
        this.dialogContext = context;
    }
}

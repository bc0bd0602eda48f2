/*
 * Shows a titled dialog: ShowDialog opens it by name with a context carrying the title, Show
 * copies the title into the label, and Start wires both the OK and close buttons to Close.
 */
using UnityEngine;
using UnityEngine.UI;

public class GeneralDialogContext : DialogContext
{
    public string title;
}

public class GeneralDialog : Dialog<GeneralDialogContext>
{
    [SerializeField]
    private Text title;
    [SerializeField]
    private Button okBtn;
    [SerializeField]
    private Button closeBtn;

    public static void ShowDialog(string title)
    {
        DialogUtil.ShowDialogWithContext<GeneralDialogContext>(
            "GeneralDialog", new GeneralDialogContext { title = title });
    }

    public override void Show()
    {
        base.Show();
        this.title.text = dialogContext.title;
    }



    void Start()
    {
        okBtn.onClick.AddListener(this.Close);
        closeBtn.onClick.AddListener(this.Close);
    }
}

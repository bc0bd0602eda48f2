/*
 * Opens the dialog by name; once Start runs, both the OK and the close buttons call Close.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpperLimitDialog : Dialog
{
    [SerializeField]
    private Button okBtn;
    [SerializeField]
    private Button closeBtn;

    public static void ShowDialog()
    {
        DialogUtil.ShowDialog("UpperLimitDialog");
    }

    void Start()
    {
        okBtn.onClick.AddListener(this.Close);
        closeBtn.onClick.AddListener(this.Close);
    }
}

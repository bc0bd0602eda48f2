/*
 * Picture dialog that starts the loading indicator on show; next closes it and hands the raw
 * image's current texture to the caller's callback. OnCompleted sets the image to its native size,
 * fits it with PicSizeLimit and ends the loading indicator.
 */
using UnityEngine;
using UnityEngine.UI;

public class CutPicDialogContext : DialogContext
{
    public string picUrl;
    public System.Action<Texture> onCompleted;
}
public class CutPicDialog : Dialog<CutPicDialogContext>
{
    [SerializeField]
    private RawImage rawImage;
    [SerializeField]
    private Button nextBtn;

    public static void ShowDialog(string picUrl, System.Action<Texture> onCompleted)
    {
        DialogUtil.ShowDialogWithContext<CutPicDialogContext>("CutPicDialog", new CutPicDialogContext()
        {
            picUrl = picUrl,
            onCompleted = onCompleted
        });
    }

	// Use this for initialization
	void Start () {
        print(nextBtn.transform.position);
        nextBtn.onClick.AddListener(OnNextClick);
        
	}

    public override void Show()
    {
        base.Show();
        LoadingDialog2.StartLoading();
    }

    void OnNextClick()
    {
        Close();
        // Closes first, then passes whatever texture rawImage holds at that moment.
        if (dialogContext.onCompleted != null)
        {
            dialogContext.onCompleted(rawImage.texture);
        }
    }

    private void OnCompleted(RawImage image)
    {
        image.SetNativeSize();
        PicSizeLimit(image);
        LoadingDialog2.EndLoading(false);
    }

    protected override float GetBackgroundAlpha()
    {
        return 0.5f;
    }

    /// <summary>
    /// Clamps in a fixed order, keeping the aspect ratio at each step: width, then height, are
    /// capped at the screen height, then width is raised to at least 1024 and height to at least
    /// 700. The later minimums can push a side past the cap: on a 720-pixel-high screen, 2000x500
    /// becomes 720x180, then 1024x256, then 2800x700.
    /// </summary>
    void PicSizeLimit(RawImage image)
    {
        Vector2 size = image.rectTransform.sizeDelta;

        float maxH = Screen.height;
        Vector2 minSize = new Vector2(1024, 700);

        if (size.x > maxH)
        {
            image.rectTransform.sizeDelta = new Vector2(maxH, size.y * maxH / size.x);
            size = image.rectTransform.sizeDelta;
        }

        if (size.y > maxH)
        {
            image.rectTransform.sizeDelta = new Vector2(size.x * maxH / size.y, maxH);
            size = image.rectTransform.sizeDelta;
        }

        if (size.x < minSize.x)
        {
            image.rectTransform.sizeDelta = new Vector2(minSize.x, size.y * minSize.x / size.x);
            size = image.rectTransform.sizeDelta;
        }

        if (size.y < minSize.y)
        {
            image.rectTransform.sizeDelta = new Vector2(size.x * minSize.y / size.y, minSize.y);
            size = image.rectTransform.sizeDelta;
        }

    }
}

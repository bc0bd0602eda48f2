/*
 * Lets the player choose a picture from the camera or the gallery through the NativeCamera and
 * NativeGallery plugins, then publishes the chosen file path on GameEvents.PicSelectionEvent and
 * closes. Taps on both source buttons share a short lock against double taps. The context's
 * OnCompleted callback runs when the dialog object is destroyed, whether or not a picture was
 * picked.
 */
using UnityEngine;
using System;
using System.IO;

public class PicSelectDialogContext : DialogContext
{
	public int Test {get;set;}
	public Action OnCompleted {get;set;}

}

public class PicSelectDialog : Dialog<PicSelectDialogContext>
{
	private string TEST_PIC = "1.png";
	private string TEST_PIC2 = "2.png";
	private bool isBlock = false;
    
    public static void ShowDialog()
    {
		DialogUtil.ShowDialogWithContext<PicSelectDialogContext>("PicSelectDialog", new PicSelectDialogContext());
    }
    
    public static void ShowDialog(int test, Action onCompleted)
	{
		DialogUtil.ShowDialogWithContext<PicSelectDialogContext>("PicSelectDialog", new PicSelectDialogContext
		{
			Test = test,
			OnCompleted = onCompleted
		});
	}

	void Awake()
	{
		// Both fixed names are turned into full paths under the app's persistent data folder.
		TEST_PIC = Application.persistentDataPath+"/"+TEST_PIC;
		TEST_PIC2 = Application.persistentDataPath+"/"+TEST_PIC2;
	}

	public override void Show()
	{
		base.Show ();
		
	}
	/// <summary>
	/// OnCompleted fires on every destruction, including after a plain close.
	/// </summary>
	void OnDestroy()
	{
		if (this.dialogContext.OnCompleted != null)
		{
			this.dialogContext.OnCompleted();
		}
	}
	
	protected override float GetBackgroundAlpha()
	{
		return 0.6f;
	}

	//关闭
	public void OnCloseClick()
	{
		Close(() =>
		{
			
		});
		PlatformUtils.ReportEvent("online", "select_pic", "close");
	}

	//相机拍照
	public void OnCamBtnClick()
	{
		if (!isClickable())
		{
			return;
		}

		TakePicture();
		
		PlatformUtils.ReportEvent("online", "select_pic", "camera");
	}

	//从相册选取
	public void OnGalleryBtnClick()
	{
		if (!isClickable())
		{
			return;
		}
		
		PickImage();
		
		PlatformUtils.ReportEvent("online", "select_pic", "gallery");
	}

	//避免快速点击
	bool isClickable()
	{
		// The first tap sets the lock and returns true; any tap in the next 0.1 s returns false
		// until the scheduled timer clears it.
		if (isBlock)
		{
			return false;
		}
		
		isBlock = true;
		Timer.Schedule(0.1f, () =>
		{
			isBlock = false;
		}, this);
		return true;
	}

	//选择图片回调
	private void OnPicSelected(string path)
	{
		Debug.Log("SelectPic>>>>>>>>>>>>: OnPicSelected");
		GameEvents.PicSelectionEvent.Invoke(path);
		//关闭选择界面
		Close();
	}
	
	private void TakePicture(int maxSize = -1)
    {
        NativeCamera.Permission permission = NativeCamera.TakePicture((string path) =>
        {
			Debug.Log("SelectPic>>>>>>>>>>>>: TakePicture return");
			Debug.Log("Image path: " + path);
			// A null path means no photo came back; the dialog then stays open.
			if(path != null)
			{
                // Move file to desired location.
                FileInfo file = new FileInfo(path);
                // startT only feeds the move-time log.
                int startT = Utils.TimeUtil.GetCurrentUnixTimeStamp();
                // The photo is renamed in place with a timestamp before the extension: "photo.jpg"
                // at stamp 123 becomes "photo123.jpg"; Split keeps only the text before the first
                // dot, so "a.b.jpg" becomes "a123.jpg".
                string result = file.DirectoryName + "/" + file.Name.Split('.')[0] + Utils.TimeUtil.GetCurrentUnixTimeStamp() + file.Extension;
                file.MoveTo(result);
                Debug.Log("Move file time:" + (Utils.TimeUtil.GetCurrentUnixTimeStamp() - startT));

                OnPicSelected(result);
			}
        }, maxSize);

        // The permission result is only logged; the callback handles the outcome.
        Debug.Log("Permission result: " + permission);
    }

    private void PickImage(int maxSize = -1)
    {
        NativeGallery.Permission permission = NativeGallery.GetImageFromGallery((path) =>
        {
			Debug.Log("Image path: " + path);
			if(path != null)
			{
                OnPicSelected(path);
			}
        }, "Select an image", "image/*", maxSize);

        Debug.Log("Permission result: " + permission);
    }
}

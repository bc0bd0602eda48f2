/*
 * Dialog that shows a large-image ad prepared by InHouseAdLargeImg. ShowAd wraps the ad in a
 * context and opens the dialog, Show reports the impression, and Start loads the cached image into
 * the sprite. The play button opens the store link, reports the click and closes the dialog one
 * second later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
// 类型 icon title desc callToAction
public class InHouseAdDialogContext : DialogContext
{
    public InHouseAdDialogContext(InHouseAdLargeImg inHouseAdLargeImg) : base(null)
    {
        this.InHouseAdLargeImg = inHouseAdLargeImg;
    }

    public InHouseAdLargeImg InHouseAdLargeImg { set; get; }

}

public class InHouseAdDialog : Dialog<InHouseAdDialogContext> {

    public Image largeImg;
    public Button playBtn;

    private AdContent adContent;

    //埋点相关信息
    public const string L_CATE = "iha"; //ingamehouseaever的缩写
    public const string L_SHOW = "show";
    public const string L_CLICK = "click";

    public static void ShowAd(InHouseAdLargeImg inHouseAdLargeImg)
    {

        InHouseAdDialogContext context = new InHouseAdDialogContext(inHouseAdLargeImg);
        DialogUtil.ShowDialogWithContext("InHouseAdDialog", context);
    }

    public override void Show()
    {
        base.Show(null, 1f);
        adContent=dialogContext.InHouseAdLargeImg.adContent;
        // Without an offer the dialog still shows, but no show events are reported.
        if (adContent == null)
        {
          return;
        }
        PlatformUtils.ReportEvent(L_CATE, L_SHOW, string.Format("{0}_{1}", adContent.appId, adContent.id));
        FirebaseAnalyticsUtil.recordUserBehavior("Finish_all_level_recomm_show_"+adContent.appId);
    }

    private void Start()
    {
        string url = dialogContext.InHouseAdLargeImg.GetImageUrl();
      
        StartCoroutine(LoadImage(url));
    }



    IEnumerator LoadImage(string url)
    {
        WWW iad = new WWW(url);
        yield return iad;

        // The pivot (0,0) anchors the sprite at its bottom-left corner, and the sprite covers the
        // whole texture.
        largeImg.sprite = Sprite.Create(iad.texture, new Rect(0, 0, iad.texture.width, iad.texture.height), new Vector2(0, 0));
        iad.Dispose();
    }

    public void OnPlayBtnClick()
    {
        SoundManager.ClickSound();
        PlatformUtils.OpenInMarket(adContent.link);

        //埋点上报
        PlatformUtils.ReportEvent(L_CATE, L_CLICK, string.Format("{0}_{1}", adContent.appId, adContent.id));

        //tr
        PlatformUtils.TrackTrVideoAdClickLog(string.Format("{0}", adContent.appId), adContent.pkg, L_CATE, string.Format("{0}", adContent.id));
        
        // Closing waits one second after the store link opens.
        Timer.Schedule(1f, () =>
        {
            Close();
        }, this);

        FirebaseAnalyticsUtil.recordUserBehavior("Finish_all_level_recomm_click_" + adContent.appId);
    }
}

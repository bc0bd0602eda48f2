/*
 * Shows a floating video ad for a randomly drawn offer whose app is not installed. Awake hides the
 * object at zero scale and picks the offer, and Start begins caching its video. The download
 * callback only sets flags, which Update turns into a single player load. The ad appears only once
 * the video is prepared and ShowAtRandomPosition has supplied positions; whichever of the two
 * happens second triggers the pop-in and the endless shake. Clicks open the offer's store link and
 * report the click.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class FloatVideoAd : MonoBehaviour
{
    public static string CATE = "ig_float_ads"; //vedio--float

    public static string ACT_SHOW = "show";

    public static string ACT_CLICK = "click";


    [SerializeField]
    private VideoPlayer videoPlayer;

    [SerializeField]
    private RawImage videoView;

    [SerializeField]
    private Button callToAction;

    [SerializeField]
    private Text callToActionTxt;

    [SerializeField]
    private Text title;

    private bool isShowAd = false;

    private AdContent adContent;

    private bool isPrepared = false;

    private GameObject[] floatVideoAdPositions;

    private bool isLocalFileDownloaded = false;

    private bool isLoadedVideoOnPlayer = false;

    private bool isDownloadCurrently = false;

    private float rotation = 0;

    /// <summary>
    /// Returns null when the user strategy hides float ads or the prefab can't be loaded, so
    /// callers must check the result.
    /// </summary>
    public static GameObject createObject(GameObject container)
    {
        if (UserStrategy.IsShowFloatAd())
        {
            var prefab= Resources.Load<GameObject>("Prefabs/Ads/FloatVideoAd");
            if(prefab!=null){
                return Instantiate(prefab, container.transform);
            }
        }
        return null;
    }

    private void Awake()
    {
        gameObject.SetActive(true);
        // Zero scale keeps the ad invisible while it stays active, so Start and Update still run
        // while the video loads.
        gameObject.transform.localScale = Vector3.zero;

        string result = AndroidAdBridge.Instance.GetTransferFlowAds();

        if (!string.IsNullOrEmpty(result))
        {
            TransferFlowAd transferFlowAd = JsonUtility.FromJson<TransferFlowAd>(result);
            if (transferFlowAd != null && transferFlowAd.offers != null && transferFlowAd.offers.Length > 0)
            {

                adContent = randomAdContent(transferFlowAd.offers);
            }
        }

    }

    void Start()
    {

        // With no offer there is nothing to show, so the object disables itself before any
        // download starts.
        if (adContent == null)
        {
            gameObject.SetActive(false);
            return;
        }

        DownloadManager downloadManager = new DownloadManager();
        downloadManager.DownloadFile(adContent.videoUrl, OnDownloadCompleted);

        title.text = adContent.title;
        callToActionTxt.text = adContent.callToAction;

    }

    

    // Update is called once per frame
    void Update()
    {
        // Flags set by the download callback are acted on here once; isLoadedVideoOnPlayer stops a
        // second load on later frames.
        if (isLocalFileDownloaded && !isLoadedVideoOnPlayer)
        {
            isLoadedVideoOnPlayer = true;

            LoadVideoOnPlayer();

            if (isDownloadCurrently)
            {
                isDownloadCurrently = false;
            }
        }
    }

    private void LoadVideoOnPlayer()
    {
        // Create a render texture, in this case, 360x360 pixels, 16 bit texture depth
        videoPlayer.targetTexture = new RenderTexture(360, 360, 16);

        videoView.texture = videoPlayer.targetTexture;

        //Load video
        videoPlayer.url = DownloadManager.GetLocalFile(adContent.videoUrl);

        //视频准备好之后调用
        videoPlayer.prepareCompleted += OnVideoPrepared;

        //视频播放完毕来的事件
        videoPlayer.loopPointReached += OnEndReached;

        videoPlayer.isLooping = true;

        // Playback does not start here; ResumePlaying starts it after the pop-in animation ends.
        videoPlayer.Prepare();
    }

    private void OnDestroy() {
        videoPlayer.prepareCompleted -= OnVideoPrepared;
        videoPlayer.loopPointReached -= OnEndReached;
        // The render texture exists only if the video was loaded, so it is destroyed only in that
        // case.
        if (isLoadedVideoOnPlayer)
        {
            Destroy(videoPlayer.targetTexture);
        }
    }

    private void OnDownloadCompleted(bool isDownload)
    {
        // Readiness is decided by whether the file exists, which covers both a fresh download and
        // a cache hit; a failed download leaves it false.
        isLocalFileDownloaded = DownloadManager.IsFileExit(adContent.videoUrl);
        isDownloadCurrently = isDownload;
    }

    private void OnVideoPrepared(VideoPlayer player)
    {

        isPrepared = true;
        // If no positions have been given yet, showing waits for ShowAtRandomPosition.
        if (floatVideoAdPositions != null)
        {
           ShowWithAnim();
        }
    }

    public void ShowAtRandomPosition(GameObject[] floatVideoAdPositions)
    {
        this.floatVideoAdPositions = floatVideoAdPositions;
        int indexOfPreferredPosition= UnityEngine.Random.Range(0, floatVideoAdPositions.Length);

        GameObject selectedPosition= floatVideoAdPositions[indexOfPreferredPosition];
        this.transform.position=selectedPosition.transform.position;

        // When the video is not yet prepared, only the positions are kept and OnVideoPrepared does
        // the showing later; the show analytics event is recorded only on this path.
        if (isPrepared)
        {
            
           //延迟0.1秒钟启动动画包装粒子特效和视频完成
           Timer.Schedule(0.1f, () =>
           {
               ShowWithAnim();
           }, this);

           FirebaseAnalyticsUtil.recordUserBehavior("Finish_Recomm_show_"+adContent.appId);
        }
    }


    private void OnEndReached(VideoPlayer player)
    {
    }

    private void ResumePlaying()
    {
        videoPlayer.Play();
    }

    private void ShowWithAnim()
    {
        // Starts at 1/5/100 = 0.002 scale and grows to 0.01 with an overshooting ease, while
        // fading in and tilting to plus or minus 8 degrees over 0.35 s.
        this.gameObject.transform.localScale = Vector3.one / 5 / 100;

        CanvasGroup cg = this.gameObject.GetComponent<CanvasGroup>();
        cg.alpha = 0;

        float duration = 0.35f;
        rotation = Random.Range(0, 2) == 0 ? 8 : -8;

        Sequence sq = DOTween.Sequence();

        // 缩放动画
        sq.Append(transform.DOScale(0.01f, duration).SetEase(Ease.OutBack));
        sq.Join(cg.DOFade(1, duration).SetEase(Ease.OutBack));
        sq.Join(transform.DOLocalRotate(new Vector3(0, 0, rotation), duration).SetEase(Ease.OutBack));

        // 晃动动画
        sq.OnComplete(()=>{
            ResumePlaying();

            ShakeAnim();
        });

        // SetUpdate(true) makes the tween ignore Time.timeScale, so it runs even while the game is
        // paused.
        sq.SetUpdate(true);
        PlatformUtils.ReportEvent(CATE, ACT_SHOW, string.Format("{0}_{1}",adContent.appId,adContent.id));
    }

    private void ShakeAnim()
    {
        // With rotation 8 the swing goes to -11.2, 8.96, -6.72, 5.6 and back to 8 after a
        // one-second rest. Each loop lasts 1.76 s and repeats forever.
        float angle = rotation * 1.4f;
        Sequence sq = DOTween.Sequence();
        sq.AppendInterval(1f);
        sq.Append(transform.DOLocalRotate(new Vector3(0.0f, 0, -angle), 0.1f));
        sq.Append(transform.DOLocalRotate(new Vector3(0.0f, 0, angle * 0.8f), 0.12f));
        sq.Append(transform.DOLocalRotate(new Vector3(0.0f, 0, -angle * 0.6f), 0.16f));
        sq.Append(transform.DOLocalRotate(new Vector3(0.0f, 0, angle * 0.5f), 0.18f));
        sq.Append(transform.DOLocalRotate(new Vector3(0.0f, 0, rotation), 0.2f));
        sq.SetLoops(-1);
        sq.SetUpdate(true);
    }

    private List<AdContent> randomedList = new List<AdContent>();

    private AdContent randomAdContent(AdContent[] adContents)
    {
        // Returns null once every offer has been drawn at least once. An offer whose package is
        // installed is recorded and another draw is made, so only uninstalled offers are returned.
        if (randomedList.Count == adContents.Length) return null;

        int index = UnityEngine.Random.RandomRange(0, adContents.Length);
        AdContent adContent = adContents[index];

        if (!randomedList.Contains(adContent)) randomedList.Add(adContent);

        if (PlatformUtils.IsAppInstalled(adContent.pkg))
        {
            return randomAdContent(adContents);
        }
        return adContent;
    }

    public void OnAdClick()
    {
        PlatformUtils.OpenInMarket(adContent.link);
        PlatformUtils.ReportEvent(CATE, ACT_CLICK, string.Format("{0}_{1}", adContent.appId, adContent.id));

        PlatformUtils.TrackTrVideoAdClickLog(string.Format("{0}", adContent.appId), adContent.pkg, CATE, string.Format("{0}", adContent.id));

        FirebaseAnalyticsUtil.recordUserBehavior("Finish_Recomm_click_" + adContent.appId);
    }

    /// <summary>
    /// Returns a fixed JSON sample with one offer, in the shape that TransferFlowAd parses.
    /// </summary>
    public static string GetTestAds()
    {
        return "{\"offers\":[{\"priority\":1,\"appId\":192,\"adType\":2,\"pkg\":\"com.puzzles.game.fd.two\",\"iconUrl\":\"http:\\/\\/cdn.ads.example\\/img\\/192_icon.png\",\"videoUrl\":\"http:\\/\\/cdn.ads.example\\/video\\/192_20181109.mp4\",\"imgUrl\":\"http:\\/\\/cdn.ads.example\\/img\\/192_image.png\",\"indexImgUrl\":\"\",\"title\":\"Husband is Back\",\"desc\":\"I'm sure you can't catch the 5th cheater\",\"callToAction\":\"Play Now\",\"link\":\"market:\\/\\/details?id=com.puzzles.game.fd.two&referrer=utm_source%3Dtrans%26utm_medium%3Dcpa%26utm_term%3DCats%26utm_content%3Dlogolink%26utm_campaign%3D192-ALL-ALL-0831-online-v1\"}]}";
    }
}

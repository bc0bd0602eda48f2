/*
 * Prepares a large-image ad before it is needed. preload picks a random offer whose app is not
 * installed and caches its image through DownloadManager, and the callback records whether the
 * file is ready. The dialog later reads the cached file through GetImageUrl.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//关卡下载推荐对话框
public class InHouseAdLargeImg
{
    public AdContent adContent;

    private bool isLocalFileDownloaded = false;

    private bool isDownloadCurrently = false;

    /// <summary>
    /// 预先下载资源
    /// </summary>
    public bool preload()
    {
        // Returns true as soon as an offer is chosen and its download is started or found cached.
        // Returns false when the strategy disables the ad, no offers arrive or every offer's app
        // is installed.
        if (UserStrategy.IsShowInHouseAdInFinal())
        {
            string result = AndroidAdBridge.Instance.GetTransferFlowAds();

            if (!string.IsNullOrEmpty(result))
            {
                TransferFlowAd transferFlowAd = JsonUtility.FromJson<TransferFlowAd>(result);
                if (transferFlowAd != null && transferFlowAd.offers != null && transferFlowAd.offers.Length > 0)
                {

                    adContent = randomAdContent(transferFlowAd.offers);
                    if (adContent == null)
                    {
                        return false;
                    }
                    DownloadManager downloadManager = new DownloadManager();
                    downloadManager.DownloadFile(adContent.imgUrl, OnDownloadCompleted);
                    return true;
                }
            }
        }

        return false;

    }

    private void OnDownloadCompleted(bool isDownload)
    {
        isLocalFileDownloaded = DownloadManager.IsFileExit(adContent.imgUrl);
        isDownloadCurrently = isDownload;
    }

    // 大图url
    public string GetImageUrl()
    {
        return string.Format("file://{0}", DownloadManager.GetLocalFile(adContent.imgUrl));
    }

    public bool IsLoaded()
    {
        // True when the file was on disk at callback time or the callback reported a fresh
        // download.
        return isLocalFileDownloaded || isDownloadCurrently;
    }



    private List<AdContent> randomedList = new List<AdContent>();

    public AdContent randomAdContent(AdContent[] adContents)
    {
        // Same drawing rule as the float ad: null after every offer has been seen, with installed
        // packages skipped by another draw.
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

}

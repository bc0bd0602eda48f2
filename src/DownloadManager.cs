/*
 * Caches remote files under the persistent data path, using a name derived from the URL, so a file
 * already on disk is reported at once and only missing files are fetched. A download is written to
 * a ".tmp" name and renamed when it succeeds. Older cached files are pruned by write time before
 * each fetch. Each instance holds one request's URL, path and callback.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using UnityEngine;

public class DownloadManager
{
    public static string PREFIX = "vdad_";

    public static string TMP = ".tmp";

    public static int MAX_CACHE_NUM = 20;

    private string localFile;

    private Action<bool> onCompletedAction;

    private string url;

    public void DownloadFile(string url, Action<bool> onCompletedAction)
    {
        if (string.IsNullOrEmpty(url))
        {
            return;
        }

        this.url = url;
        localFile = GetLocalFile(url);
        this.onCompletedAction = onCompletedAction;

        if (File.Exists(localFile))
        {
            // The callback gets false both for a cache hit, delivered synchronously here, and for
            // a failed download; callers tell the two apart by checking whether the file exists.
            NotifyCompleted(false);
            return;
        }

        DeleteOldFiles();
        DoDownload();
    }

    private void DoDownload()
    {
        WebClient client = new WebClient();
        client.DownloadFileCompleted += OnDownloadCompleted;
        client.DownloadFileAsync(new Uri(url), localFile + TMP);
    }

    public void OnDownloadCompleted(object sender, AsyncCompletedEventArgs e)
    {
        (sender as WebClient)?.Dispose();
        if (e == null || e.Error == null)
        {
            File.Move(localFile + TMP, localFile);
            NotifyCompleted(true);
        }
        else
        {
            File.Delete(localFile + TMP);
            NotifyCompleted(false);
        }
    }

    /// <summary>
    /// The name is the Base64 of the URL's UTF-8 bytes with '/' swapped for '_', plus the URL's
    /// extension; "a.mp4" becomes "vdad_YS5tcDQ=.mp4".
    /// </summary>
    public static string GetLocalFile(string url)
    {
        string extension = Path.GetExtension(url);
        byte[] bytes = Encoding.UTF8.GetBytes(url);
        string encodedName = Convert.ToBase64String(bytes).Replace('/', '_');
        return Application.persistentDataPath + "/" + PREFIX + encodedName + extension;
    }

    public static bool IsFileExit(string url)
    {
        string file = GetLocalFile(url);
        return File.Exists(file);
    }

    public void NotifyCompleted(bool isDownload)
    {
        if (onCompletedAction != null)
        {
            onCompletedAction(isDownload);
        }
    }

    public void DeleteOldFiles()
    {
        DirectoryInfo directory = new DirectoryInfo(Application.persistentDataPath);
        FileInfo[] files = directory.GetFiles(PREFIX + "*");
        // Deletes the oldest files by last write time beyond the limit; for example, 23 matching
        // files lose their 3 oldest. ".tmp" files share the prefix and count too.
        if (files.Length > MAX_CACHE_NUM)
        {
            IOrderedEnumerable<FileInfo> sortedFiles = files.OrderBy(f => f.LastWriteTime);
            var enumerator = sortedFiles.GetEnumerator();
            for (int i = 0; i < sortedFiles.Count() - MAX_CACHE_NUM; i++)
            {
                if (enumerator.MoveNext())
                {
                    enumerator.Current.Delete();
                }
            }
        }
    }
}

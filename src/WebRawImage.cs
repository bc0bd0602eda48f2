/*
 * Shows a picture from a URL in the RawImage on the same GameObject. Only the last URL asked for
 * is shown, so a reused cell does not end up with an older picture.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class WebRawImage : MonoBehaviour
{
    string url;

    public void SetWebSprite(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            return;
        }
        this.url = url;
        StartCoroutine(LoadTexture(url));
    }

    IEnumerator LoadTexture(string url)
    {
        UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(url);
        yield return uwr.SendWebRequest();

        if (uwr.isNetworkError || uwr.isHttpError)
        {
            Debug.Log(uwr.error);
        }
        else if (url == this.url)
        {
            GetComponent<RawImage>().texture = DownloadHandlerTexture.GetContent(uwr);
        }
    }
}

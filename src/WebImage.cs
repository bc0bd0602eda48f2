/*
 * Shows a picture from a URL in the Image on the same GameObject. Only the last URL asked for is
 * shown, so a reused cell does not end up with an older picture.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class WebImage : MonoBehaviour
{
    string url;

    public void SetWebSprite(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            return;
        }
        this.url = url;
        StartCoroutine(LoadSprite(url));
    }

    IEnumerator LoadSprite(string url)
    {
        UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(url);
        yield return uwr.SendWebRequest();

        if (uwr.isNetworkError || uwr.isHttpError)
        {
            Debug.Log(uwr.error);
        }
        else if (url == this.url)
        {
            Texture2D texture2D = DownloadHandlerTexture.GetContent(uwr);
            GetComponent<Image>().sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), Vector2.zero);
        }
    }
}

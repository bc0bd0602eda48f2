/*
 * Downloads level pictures by URL into a LevelResConfig, keeps one texture per URL for reuse, and
 * loads local images into RawImages. Downloads run as coroutines on a MonoBehaviour the caller
 * provides. Completion and error are reported through optional callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.UI;
using System;

public class LoadAssetManager : Singleton<LoadAssetManager>
{

    private Dictionary<string, Texture> picAssetDictionary;

    private Color[] colors = new Color[]{
        Color.red,Color.yellow,Color.green,Color.cyan,Color.blue,Color.magenta //六种颜色
    };

    private int colorIndex = 0;

    public LoadAssetManager()
    {
        picAssetDictionary = new Dictionary<string, Texture>();
    }

    public void RequestPicAsset(LevelResConfig config, MonoBehaviour mono, int index, System.Action onCompleted = null,System.Action onError = null)
    {
        Texture texture2D;
        // A cached URL fills the slot and calls onCompleted synchronously; otherwise the texture
        // is downloaded.
        if (picAssetDictionary.TryGetValue(config.Pictures[index], out texture2D))
        {
            // The modulo wraps the picture index into the Textures array. For example, with 2
            // slots, index 3 writes slot 1.
            config.Textures[index % config.Textures.Length] = texture2D;
            if (onCompleted != null)
            {
                onCompleted();
            }
        }
        else
        {
            mono.StartCoroutine(RequestPicture(config, index,onCompleted, onError));
        }

    }

    private IEnumerator RequestPicture(LevelResConfig config, int index, System.Action onCompleted = null,System.Action onError =null)
    {
        string url = config.Pictures[index];
        UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(url);
        yield return uwr.SendWebRequest();

        // On failure the error is logged and only onError runs; the slot is left as it was.
        if (uwr.isNetworkError || uwr.isHttpError)
        {
            Debug.Log(uwr.error);
            if (onError != null)
            {
                onError();
            }
        }
        else
        {
            Texture2D texture2D = DownloadHandlerTexture.GetContent(uwr);

            config.Textures[index % config.Textures.Length] = texture2D;

            // Only the first texture downloaded for a URL is cached.
            if (!picAssetDictionary.ContainsKey(url))
            {
                picAssetDictionary.Add(url, texture2D);
            }

            if (onCompleted != null)
            {
                onCompleted();
            }

        }
        // Disposes the request on both the success and the failure path.
        uwr.Dispose();
    }

    public void LoadPicAsset(RawImage rawImage, string path, MonoBehaviour mono,Action<RawImage> callback = null)
    {
        mono.StartCoroutine(LoadPicture(rawImage, path,callback));
    }

    IEnumerator LoadPicture(RawImage rawImage, string path,Action<RawImage> callback = null)
    {
        // NativeCamera loads the file synchronously; the coroutine yields only after the callback
        // has run.
        var texture = NativeCamera.LoadImageAtPath(path);
        rawImage.texture = texture;
        if(callback != null)
        {
            callback(rawImage);
        }
        yield return null;
    }

    public Texture2D CutForSquare(Texture2D texture, int width, int height)
    {
        Texture2D texture2D = new Texture2D(width, width);
        return texture2D;
    }


    public Color GetCorrectColor()
    {
        return Color.green;
    }

}

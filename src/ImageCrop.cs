/*
 * Saves the Texture2D shown in this object's RawImage as a PNG at the given path, then passes that
 * path to the callback.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class ImageCrop : MonoBehaviour
{
    public void Crop(string path, Action<string> onCropped)
    {
        Texture2D texture = GetComponent<RawImage>().texture as Texture2D;
        File.WriteAllBytes(path, texture.EncodeToPNG());
        if (onCropped != null)
        {
            onCropped(path);
        }
    }
}

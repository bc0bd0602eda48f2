// Stand-in for the NativeGallery and NativeCamera plugins (a device's gallery and camera): they
// hand back the image file that a setting names, or report a cancel when none is set. The
// settings are the environment variables NATIVE_GALLERY_IMAGE and NATIVE_CAMERA_IMAGE; several
// files separated by the path separator are handed back in turn.
using System;
using System.IO;
using UnityEngine;

public static class NativeGallery
{
    public enum Permission
    {
        Denied = 0,
        Granted = 1,
        ShouldAsk = 2
    }

    public delegate void MediaPickCallback(string path);

    private static int picked;

    public static Permission GetImageFromGallery(MediaPickCallback callback, string title = "", string mime = "image/*", int maxSize = -1)
    {
        callback(NextFile("NATIVE_GALLERY_IMAGE", ref picked));
        return Permission.Granted;
    }

    internal static string NextFile(string setting, ref int count)
    {
        string[] files = (Environment.GetEnvironmentVariable(setting) ?? "").Split(new[] { Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries);
        if (files.Length == 0)
        {
            return null;
        }
        string file = files[count++ % files.Length];
        return File.Exists(file) ? Path.GetFullPath(file) : null;
    }
}

public static class NativeCamera
{
    public enum Permission
    {
        Denied = 0,
        Granted = 1,
        ShouldAsk = 2
    }

    public delegate void CameraCallback(string path);

    private static int taken;

    /// <summary>A picture is a new file: a copy of the named one in the app's cache folder.</summary>
    public static Permission TakePicture(CameraCallback callback, int maxSize = -1)
    {
        string source = NativeGallery.NextFile("NATIVE_CAMERA_IMAGE", ref taken);
        if (source == null)
        {
            callback(null);
            return Permission.Granted;
        }
        string dir = Path.Combine(Application.persistentDataPath, "Camera");
        Directory.CreateDirectory(dir);
        string path = Path.Combine(dir, "IMG_" + taken + Path.GetExtension(source));
        File.Copy(source, path, true);
        callback(path);
        return Permission.Granted;
    }

    public static Texture2D LoadImageAtPath(string imagePath, int maxSize = -1)
    {
        if (!File.Exists(imagePath))
        {
            return null;
        }
        var texture = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(imagePath) };
        return texture.LoadImage(File.ReadAllBytes(imagePath)) ? texture : null;
    }
}

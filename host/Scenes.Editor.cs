// The scene table's part for the level editor and uploads.
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
    private static void RegisterEditor()
    {
    }
}

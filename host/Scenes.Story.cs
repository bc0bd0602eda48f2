// The scene table's part for story levels: the Game and HideGame scenes, their dialogs and prefabs.
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
    private static void RegisterStory()
    {
    }
}

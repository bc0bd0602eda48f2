// The scene table's part for hidden chapters and new-mode levels.
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
    private static void RegisterModes()
    {
    }
}

// The scene table's part for the find-the-odd-item challenge and the Christmas event.
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
    private static void RegisterChallenge()
    {
    }
}

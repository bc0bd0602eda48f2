// The scene table's part for the online feeds, sign-in and online levels.
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
    private static void RegisterOnline()
    {
    }
}

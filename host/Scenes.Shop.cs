// The scene table's part for the shop, settings, spin reward and rewarded-video dialogs.
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
    private static void RegisterShop()
    {
    }
}

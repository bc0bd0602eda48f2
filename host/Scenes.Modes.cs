// The scene table's part for hidden chapters, new-mode levels, the Christmas event and the challenge.
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
    private static void RegisterModes()
    {
    }
}

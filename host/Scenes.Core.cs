// The scene table's part for the wallet, lives and coins counters, navigation and dialogs.
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
    private static void RegisterCore()
    {
        // the lives dialog shows when the next heart comes back
        Resources.RegisterPrefab("Dialogs/EnergyDialog", new[] { typeof(EnergyDialog) }, prefab =>
        {
            SceneContent.Blank<EnergyCountDown>(prefab.transform, "nextHeart");
        });
    }
}

// The scene table's part for the shop, settings, spin reward and rewarded-video dialogs.
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
    private static void RegisterShop()
    {
        // The shop's cell and the spin dialog's wheel are templates inside their dialogs: inactive
        // until the dialog clones and shows them.
        Resources.RegisterPrefab("Dialogs/ShopDialog", new[] { typeof(ShopDialog) }, go =>
        {
            go.GetComponent<ShopDialog>().shopCellPrefab.gameObject.SetActive(false);
        });
        Resources.RegisterPrefab("Dialogs/SpinRewardDialog", new[] { typeof(SpinRewardDialog) }, go =>
        {
            go.GetComponent<SpinRewardDialog>().wheelPrefab.gameObject.SetActive(false);
        });
    }
}

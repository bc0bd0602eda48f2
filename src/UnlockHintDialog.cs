/*
 * Hint purchase dialog: Unlock opens the shop when coins are below HintCost. Otherwise it spends
 * 300 coins, reports the spend, and closes with the context's OnHintUnlocked callback.
 */
using UnityEngine.UI;

public class UnlockHintDialog : Dialog<UnlockHintDialogContext>
{
    public const int HintCost = 300;

    public Text costText;

    public override void Show()
    {
        base.Show();
        costText.text = HintCost.ToString();
    }

    public void OnUnlockClicked()
    {
        if (WalletManager.Instance.Coins < HintCost)
        {
            DialogUtil.ShowDialog("ShopDialog");
            return;
        }

        WalletManager.Instance.ConsumeCoins(HintCost);
        PlatformUtils.ReportEvent("spent_coin", "challenge_hint", HintCost.ToString());
        // The callback is handed to Close rather than called here.
        Close(dialogContext.OnHintUnlocked);
    }

    public void OnCloseClicked()
    {
        Close();
    }
}

/*
 * Shows a coin reward with game time frozen; closing starts the add-coins animation from the icon
 * position and, one second later, restores time and closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardDialogContext : DialogContext
{
    public int Coins {get;set;}
}

public class RewardDialog : Dialog<RewardDialogContext>
{
    public Text coinText;
    public Transform coinsIconTransform;
    private bool isClosing = false;

	public RewardDialog()
	{
	}

   public static void ShowReward(int coins)
   {
        DialogUtil.ShowDialogWithContext<RewardDialogContext>("RewardDialog", new RewardDialogContext
        {
            Coins = coins
        });
    }

    public override void Show()
    {
        base.Show();
        this.coinText.text = string.Format("+{0}", dialogContext.Coins);
        
        Time.timeScale = 0;
    }

    public override void Close()
    {
        // isClosing makes repeated close calls do nothing while the delay is pending.
        if (isClosing)
        {
            return;
        }
        isClosing = true;
        AddCoinsAnimation.AddCoins(dialogContext.Coins, coinsIconTransform.position);
        // Time.timeScale is still 0 here, so the wait goes through ScheduleRealtime; time is
        // restored before the base close.
        Timer.ScheduleRealtime(1, () =>
        {
            Time.timeScale = 1;
            base.Close();
        }, this);
    }
}

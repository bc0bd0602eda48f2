/*
 * Lucky spin dialog: each spin picks its prize from Prizes up front, replaces the wheel with a
 * fresh instance, and after SpinDuration seconds shows and adds the coins. isSpinning blocks spin,
 * spin-again, close and the back key until the timer ends. A second spin is offered once per
 * player, tracked by the free-spin-reward-used preference, unless the context disables it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpinRewardDialog : Dialog<SpinRewardDialogContext>
{
    private static readonly int[] Prizes = { 100, 150, 200, 300, 500 };
    private const float SpinDuration = 5f;

    public LuckySpinButton wheelPrefab;
    public Transform wheelContainer;
    public Button spinButton;
    public Button spinAgainButton;
    public Button closeButton;
    public Text rewardText;
    public GameObject guideHand;

    private LuckySpinButton wheel;
    private bool isSpinning;

    public override void Show()
    {
        base.Show();
        guideHand.SetActive(dialogContext.IsGuideSpin);
        spinButton.gameObject.SetActive(true);
        spinAgainButton.gameObject.SetActive(false);
        rewardText.text = string.Empty;
    }

    /// <summary>
    /// Returns true only while spinning, so the back key counts as handled during a spin.
    /// </summary>
    protected override bool HandleBackEvent()
    {
        return isSpinning;
    }

    public void OnSpinClicked()
    {
        if (isSpinning)
        {
            return;
        }
        guideHand.SetActive(false);
        spinButton.gameObject.SetActive(false);
        Spin();
    }

    public void OnSpinAgainClicked()
    {
        if (isSpinning)
        {
            return;
        }
        // The free spin is marked used when the second spin starts, not when it ends.
        CPlayerPrefs.SetFreeSpinRewardUsed(true);
        spinAgainButton.gameObject.SetActive(false);
        Spin();
    }

    public void OnCloseClicked()
    {
        if (isSpinning)
        {
            return;
        }
        Close();
    }

    private void Spin()
    {
        SoundManager.ClickSound();
        isSpinning = true;
        closeButton.interactable = false;
        rewardText.text = string.Empty;

        if (wheel != null)
        {
            // The previous wheel is destroyed so only one exists per spin.
            Destroy(wheel.gameObject);
        }
        wheel = Instantiate(wheelPrefab, wheelContainer);
        wheel.gameObject.SetActive(true);

        // The int overload of Random.Range excludes the max, so the index runs from 0 to 4 and
        // each of the five prizes is equally likely.
        int coins = Prizes[Random.Range(0, Prizes.Length)];
        Timer.Schedule(SpinDuration, () =>
        {
            OnSpinEnd(coins);
        }, this);
    }

    private void OnSpinEnd(int coins)
    {
        isSpinning = false;
        closeButton.interactable = true;
        rewardText.text = string.Format("+{0}", coins);
        AddCoinsAnimation.AddCoins(coins, rewardText.transform.position);

        if (!dialogContext.DisableSpinAgain && !CPlayerPrefs.IsFreeSpinRewardUsed())
        {
            spinAgainButton.gameObject.SetActive(true);
        }
    }
}

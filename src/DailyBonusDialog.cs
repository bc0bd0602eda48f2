/*
 * Plays the daily gift in timed steps: the banner and open button appear, opening plays the box
 * animation and then shows claim, claiming awards 200 coins and shows the tip and confirm button,
 * and confirm closes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DailyBonusDialog : Dialog {

    public Animator boxAnimator;
    public RectTransform topBanner;
    public RectTransform openButton;
    public RectTransform claimButton;
    public RectTransform tomorrowTip;
    public RectTransform confirmButton;
    public Image giftImage;

    public override void Show() {
        base.Show();
        // Waits 0.5s, then slides the banner to y 350 and grows the open button to full size.
        Timer.Schedule(0.5f, () => {
            topBanner.DOAnchorPosY(350, 0.25f).SetEase(Ease.InBack);
            openButton.DOScale(1f, 0.25f).SetEase(Ease.InBack);
        }, this);
    }

    protected override bool HandleBackEvent() {
        // Back is swallowed, so the dialog can only be left through confirm.
        return true;
    }

    public void OnOpenClicked() {
        boxAnimator.SetBool("isOpen", true);
        openButton.DOScale(0, 0.25f).SetEase(Ease.OutBack);
        // The claim button appears 0.5s after the box starts opening.
        Timer.Schedule(0.5f, () => {
            claimButton.DOScale(1f, 0.25f).SetEase(Ease.InBack);
        }, this);
    }

    public void OnClaimClicked() {
        claimButton.DOScale(0, 0.25f).SetEase(Ease.OutBack);
        giftImage.DOFade(0, 0.25f);
        // Plays the 200 coin award from the world origin while the gift fades out.
        AddCoinsAnimation.AddCoins(200, Vector3.zero, true);
        tomorrowTip.DOAnchorPosY(200, 0.5f).SetEase(Ease.InBack);
        confirmButton.DOScale(1f, 0.25f).SetEase(Ease.InBack);
    }

    public void OnConfirmClicked() {
        topBanner.gameObject.SetActive(false);
        Close();
    }
}

/*
 * Shop dialog: Show builds one cell per ShopItem in the default config and subscribes to payment
 * results. A cell's button starts a coin purchase and remembers the cell's position. A successful
 * payment then plays the coin animation from that position, for the coin amount of the SKU carried
 * by the event.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopDialog : Dialog
{
    public ShopCell shopCellPrefab;
    public Transform cellContainer;

    private Vector3 buyPosition;

    public override void Show()
    {
        base.Show();
        foreach (ShopItem shopItem in ShopConfig.DefaultConfig.ShopItems)
        {
            ShopCell cell = Instantiate(shopCellPrefab, cellContainer);
            cell.gameObject.SetActive(true);
            cell.SetShopItem(shopItem);
            // Copying the SKU into a local lets each button's lambda capture its own item's SKU.
            string sku = shopItem.SKU;
            cell.GetComponentInChildren<Button>().onClick.AddListener(() => OnBuyClicked(sku, cell.transform.position));
        }

        Reg.EventDispatcher.AddEventListener<AppEvent<string>>("payment_successed", OnPaymentSuccessed);
        Reg.EventDispatcher.AddEventListener<AppEvent>("payment_failed", OnPaymentFailed);
    }

    private void OnDestroy()
    {
        Reg.EventDispatcher.RemoveEventListener<AppEvent<string>>("payment_successed", OnPaymentSuccessed);
        Reg.EventDispatcher.RemoveEventListener<AppEvent>("payment_failed", OnPaymentFailed);
    }

    private void OnBuyClicked(string sku, Vector3 position)
    {
        SoundManager.ClickSound();
        // Only the latest tap's position is kept, so the success animation starts from the last
        // cell tapped.
        buyPosition = position;
        PaymentController.Instance.PurchaseCoins(sku, position);
    }

    private void OnPaymentSuccessed(AppEvent<string> evt)
    {
        AddCoinsAnimation.AddCoins(ShopConfig.DefaultConfig.GetCoins(evt.Data), buyPosition);
    }

    private void OnPaymentFailed(AppEvent evt)
    {
        PlatformUtils.ShowToast("Purchase failed, please try again later.");
    }

    public void OnCloseClicked()
    {
        Close();
    }
}

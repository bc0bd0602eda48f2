/*
 * Singleton that starts coin or item purchases through PlatformUtils while the loading dialog is
 * shown. Its result handlers close the dialog and dispatch either payment_successed with the SKU
 * or payment_failed.
 */
using static Reg;
using UnityEngine;

public class PaymentController : MonoSingleton<PaymentController>
{
    private Vector3 fromPosition;

    public void PurchaseCoins(string sku, Vector3 fromPosition)
    {
        LoadingDialog.StartLoading();
        this.fromPosition = fromPosition;

        PlatformUtils.PurchaseCoins(sku);
    }

    public void PurchaseItem(string sku, Vector3 fromPosition)
    {
        LoadingDialog.StartLoading();
        this.fromPosition = fromPosition;

        PlatformUtils.PurchaseItem(sku);
    }

    private void PaymentSuccess(string sku)
    {
        LoadingDialog.EndLoading(false);
        EventDispatcher.DispatchEventWith<string>("payment_successed", sku);
    }

    private void PaymentFailure(string msg)
    {
        // Failure and cheating dispatch the same payment_failed event and differ only in the
        // logged prefix.
        AndroidAdBridge.Instance.logMsg("PaymentFailure msg:" + msg);
        LoadingDialog.EndLoading(false);
        EventDispatcher.DispatchEvent("payment_failed");
    }

    private void PaymentCheating(string msg)
    {
        AndroidAdBridge.Instance.logMsg("PaymentCheating msg:" + msg);
        LoadingDialog.EndLoading(false);
        EventDispatcher.DispatchEvent("payment_failed");
    }
}

/*
 * Fills a shop row's title and price labels from a ShopItem; the price is shown as stored.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopCell : MonoBehaviour
{
    public Text titleText;

    public Text priceText;

    public void SetShopItem(ShopItem shopItem)
    {
        titleText.text = shopItem.Title;

        priceText.text = shopItem.Price;
    }
}

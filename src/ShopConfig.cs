/*
 * Loads the shop item list once from the "shop" JSON text resource and looks up coin amounts by
 * SKU. ShopItem.Parse maps each entry of the "items" array to an item.
 */
using System.Linq;
using UnityEngine;
using SimpleJSON;

public class ShopConfig
{
    public ShopItem[] ShopItems { get; private set; } 

    private static ShopConfig instance;
    /// <summary>
    /// The instance is created, and the JSON parsed, on first access only.
    /// </summary>
    public static ShopConfig DefaultConfig
    {
        get{
            if(instance == null){
                instance = new ShopConfig();
            }
            return instance;
        }
    }

    private ShopConfig() { 
        var file = Resources.Load<TextAsset>("shop");
        var node = JSON.Parse(file.text);
        var items = node["items"].AsArray;
        var shopItems = new ShopItem[items.Count];
        for (int i = 0; i < items.Count; ++i) {
            shopItems[i] = ShopItem.Parse(items[i]);
        }
        this.ShopItems = shopItems;
    }

    public int GetCoins(string sku) {
        // First throws InvalidOperationException when no item has this SKU; SKU is the Google Play
        // id.
        var item = this.ShopItems.First(x => x.SKU == sku);
        return item.Amount;
    }

}

public class ShopItem
{
    public ShopItem() { }

    /// <summary>
    /// Always the Google Play id; AppStoreSKU is parsed but not used here.
    /// </summary>
    public string SKU { get { return this.GooglePlaySKU; } }

    public string GooglePlaySKU { get; private set; }

    public string AppStoreSKU { get; private set; } 

    public string Title { get; private set; }

    public string Price { get; private set; }

    public int Amount { get; private set; }

    public static ShopItem Parse(JSONNode node) {
        return new ShopItem() {
            GooglePlaySKU = node["sku_gp"],
            AppStoreSKU = node["sku_ios"],
            Price = node["price"],
            Amount = node["amount"].AsInt,
            Title = node["amount"].AsInt.ToString()
        };
    }

}

/*
 * The shop's part of the scene: the product list the billing stand-in prices from (Resources
 * "ShopConfig", the shipped catalogue that ShopManager also holds), and what the shop does when a
 * store purchase fails: it tells the player with the game's purchase-failed message.
 */
using UnityEngine;

public static partial class MainScene
{
    static partial void SetupShop()
    {
        EngineHost.RegisterResource("ShopConfig", () => Text("ShopConfig"));
        built.Add(staging =>
        {
            EventDelegate message = new EventDelegate(Part<PopupStack>(staging), "ShowMessage");
            message.parameters[0].value = "const_all_purchase_fail";
            Part<ShopManager>(staging).onFailPurchase.Add(message);
        });
    }
}

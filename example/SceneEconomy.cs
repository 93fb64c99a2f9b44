/*
 * The economy's part of the scene: the energy counter and refill popups, the characters' game
 * players and display models, the notification alerts, the unlock views, the shop view with its
 * character, ship and additional tabs, the avatars on the map nodes, and the character pictures
 * and ship models the game loads from Resources by work name.
 */
using System;
using UnityEngine;

public static partial class MainScene
{
    static partial void SetupEconomy()
    {
        parts["LocalNotificationsManager"] = new[] { typeof(DailyReminderAlert), typeof(EnergyFullAlert) };
        parts["EnergySystem.energyRewardPopup"] = new[] { typeof(Popup), typeof(EnergyRewardPopup) };
        for (int i = 1; i <= 6; i++)
        {
            EngineHost.RegisterResource("Characte_" + i, () => new Texture());
        }
        for (int i = 1; i <= 7; i++)
        {
            string name = "Ship_" + i;
            EngineHost.RegisterResource(name, () => EngineHost.CreatePrefab(name));
        }
        built.Add(staging =>
        {
            Part<EnergySystem>(staging).parentToRefill = Part<PopupStack>(staging).gameObject;
            BuildCharacters(staging);
            MainViewManager views = Part<MainViewManager>(staging);
            BuildShop(views.shopView);
            GameObject counter = Make("energyCounter", views.levelsView, typeof(EnergySystemShow));
            GameObject icon = Make("playerIcon", views.levelsView, typeof(PlayerIconTrigger));
            icon.GetComponent<PlayerIconTrigger>().levelMapUI = Part<LevelMapUI>(staging);
            icon.GetComponent<PlayerIconTrigger>().possibleCaharacter = Make("possibleCaharacter", Make("possible", icon), typeof(UILabel)).GetComponent<UILabel>();
            Fill(counter, 2);
            Fill(icon, 2);
            LevelMapNode node = Part<LevelMapLevels>(staging).nodePrefab.GetComponent<LevelMapNode>();
            if (node != null && node.charOrShipFrame.GetComponent<CharShipAvatar>() == null)
            {
                node.charOrShipFrame.gameObject.AddComponent<CharShipAvatar>();
            }
        });
    }

    /// <summary>
    /// One game player and one display model per character, named by its work name. The players
    /// copy the play area's player prefab when it has one.
    /// </summary>
    static void BuildCharacters(GameObject staging)
    {
        PlayersController players = Part<PlayersController>(staging);
        GameController game = Part<GameController>(staging);
        GameObject assets = EngineHost.CreatePrefab("characters");
        if (players.playerPrefabs.Length == 0)
        {
            players.playerPrefabs = new GameObject[6];
            for (int i = 0; i < 6; i++)
            {
                GameObject player;
                if (game != null && game.playerPrefab != null)
                {
                    player = (GameObject)UnityEngine.Object.Instantiate(game.playerPrefab, assets.transform);
                }
                else
                {
                    player = Make("player", assets, typeof(Player));
                    Fill(player, 2);
                }
                player.name = "Characte_" + (i + 1);
                players.playerPrefabs[i] = player;
            }
        }
        players.playerCogPrefabs = new GameObject[6];
        for (int i = 0; i < 6; i++)
        {
            players.playerCogPrefabs[i] = Make("Characte_" + (i + 1), assets);
        }
    }

    /// <summary>
    /// The shop's three tabs, each showing its manager's list inside a scroll view.
    /// </summary>
    static void BuildShop(GameObject shopView)
    {
        ShopTabManager tabs = shopView.GetComponent<ShopView>().shopTabManager;
        GameObject characters = Make("characters", shopView, typeof(CharacterShopManager));
        CharacterShopManager characterShop = characters.GetComponent<CharacterShopManager>();
        characterShop.mScrollView = Make("scroll", characters, typeof(UIScrollView), typeof(UIPanel)).GetComponent<UIScrollView>();
        characterShop.characterList = Make("list", characterShop.mScrollView.gameObject, typeof(UITable)).GetComponent<UITable>();
        characterShop.characterItem = Prefab("characterItem", typeof(CharacterItemShow));
        Fill(characterShop.characterItem, 2);
        GameObject ships = Make("ships", shopView, typeof(ShipShopManager));
        ShipShopManager shipShop = ships.GetComponent<ShipShopManager>();
        shipShop.mScrollView = Make("scroll", ships, typeof(UIScrollView), typeof(UIPanel)).GetComponent<UIScrollView>();
        shipShop.shipList = Make("list", shipShop.mScrollView.gameObject, typeof(UITable)).GetComponent<UITable>();
        // The "not yet unlocked" label sits in a frame of its own, which the item hides.
        shipShop.shipItem = Prefab("shipItem", typeof(ShipItemShow));
        shipShop.shipItem.GetComponent<ShipItemShow>().unlockViewLabel = Make("unlockViewLabel", Make("unlockView", shipShop.shipItem), typeof(UILabel)).GetComponent<UILabel>();
        Fill(shipShop.shipItem, 2);
        tabs.charactersItemTab.tabTarget = characters;
        tabs.shipItemTab.tabTarget = ships;
        tabs.otherItemTab.tabTarget = Make("additional", shopView, typeof(AdditionalShopManager));
        Fill(shopView, 3);
    }

    /// <summary>
    /// A prefab with just these components (Make would add the parts table's entry for its name).
    /// </summary>
    static GameObject Prefab(string name, params Type[] components)
    {
        GameObject prefab = Make("item", EngineHost.CreatePrefab("prefabs"), components);
        prefab.name = name;
        return prefab;
    }
}

/*
 * The economy's part of the scene: the energy counter and refill popups, the characters' game
 * players and display models, the notification alerts, the unlock views, the shop view with its
 * character, ship and additional tabs, the avatars on the map nodes, and the character pictures
 * and ship models the game loads from Resources by work name.
 */
using System;
using System.Linq;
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
            // The level start carousel shows the same character item as the shop.
            views.levelStartPopup.GetComponent<LevelStartPopup>().characterItem = views.shopView.GetComponentInChildren<CharacterShopManager>(true).characterItem;
            GameObject counter = Make("energyCounter", views.levelsView, typeof(EnergySystemShow));
            GameObject icon = Make("playerIcon", views.levelsView, typeof(PlayerIconTrigger));
            icon.GetComponent<PlayerIconTrigger>().levelMapUI = Part<LevelMapUI>(staging);
            icon.GetComponent<PlayerIconTrigger>().possibleCaharacter = Make("possibleCaharacter", Make("possible", icon), typeof(UILabel)).GetComponent<UILabel>();
            Fill(counter, 2);
            Fill(icon, 2);
            // A map node (the prefab and those already laid out) shows the character or ship of its
            // level in a frame the player taps, all under the root it pops in and out.
            LevelMapLevels levels = Part<LevelMapLevels>(staging);
            foreach (LevelMapNode node in levels.nodePrefab.GetComponents<LevelMapNode>().Concat(staging.GetComponentsInChildren<LevelMapNode>(true)))
            {
                node.charOrShipFrame.gameObject.AddComponent<CharShipAvatar>();
                foreach (Component part in new Component[] { node.charOrShipFrame, node.playerContainer.transform, node.shipContainer.transform })
                {
                    part.transform.parent = node.characterOrShipRoot.transform;
                }
            }
        });
    }

    /// <summary>
    /// One game player (a copy of the play area's player prefab) and one display model per
    /// character, named by its work name.
    /// </summary>
    static void BuildCharacters(GameObject staging)
    {
        PlayersController players = Part<PlayersController>(staging);
        GameObject player = Part<GameController>(staging).playerPrefab;
        GameObject assets = EngineHost.CreatePrefab("characters");
        players.playerPrefabs = new GameObject[6];
        players.playerCogPrefabs = new GameObject[6];
        for (int i = 0; i < 6; i++)
        {
            players.playerPrefabs[i] = (GameObject)UnityEngine.Object.Instantiate(player, assets.transform);
            players.playerPrefabs[i].name = "Characte_" + (i + 1);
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
        characterShop.mScrollView = ScrollView(characters);
        characterShop.characterList = Make("list", characterShop.mScrollView.gameObject, typeof(UITable)).GetComponent<UITable>();
        characterShop.characterItem = Prefab("characterItem", typeof(CharacterItemShow));
        Fill(characterShop.characterItem, 2);
        GameObject ships = Make("ships", shopView, typeof(ShipShopManager));
        ShipShopManager shipShop = ships.GetComponent<ShipShopManager>();
        shipShop.mScrollView = ScrollView(ships);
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
    /// A scroll view clipping its content, so that it shows the item at its centre.
    /// </summary>
    static UIScrollView ScrollView(GameObject parent)
    {
        GameObject view = Make("scroll", parent, typeof(UIScrollView), typeof(UIPanel));
        view.GetComponent<UIPanel>().clipping = UIDrawCall.Clipping.SoftClip;
        return view.GetComponent<UIScrollView>();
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

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The settings download, the shop catalogue, purchases and restores, with the game-server stand-in
// running (Server). The billing stand-in answers every purchase unpaid; a paid purchase is played
// here by keeping that answer from the game and raising the store's success event instead.
public class ShopTests
{
    /// <summary>
    /// Reaches private static fields: the settings instance in GameSettings and the delegate fields
    /// behind GoogleIABManager's store events.
    /// </summary>
    const BindingFlags StaticField = BindingFlags.Static | BindingFlags.NonPublic;

    static int CatalogueTime
    {
        // The "z" entry of the bundled ShopConfig text. The tests expect a catalogue fetched from
        // the server to report this same value as its lastUpdate.
        get { return (int)MainScene.Text("ShopConfig").text.hashtableFromJson()["z"]; }
    }

    static List<string> Business
    {
        // Analytics events are plain strings. Only those starting with "Business" count, so a paid
        // purchase must add exactly one and a refused or restored one none.
        get { return GameAnalyticsSDK.GameAnalytics.events.Where(e => e.StartsWith("Business")).ToList(); }
    }

    static Ship ShipOf(string sku)
    {
        // Find returns the first match or null, so an unknown sku fails later with a null
        // reference, not here.
        return ShipsController.Instance.shipList.Find(s => s.shipData.sku == sku);
    }

    static PlayerCharacter CharacterOf(string sku)
    {
        // Same lookup for characters; an sku no character carries yields null.
        return PlayersController.Instance.playerCharacterList.Find(p => p.characterData.sku == sku);
    }

    // A new process: the settings the game keeps in a static field start from their defaults.
    static void FreshSettings()
    {
        // The target is null because the field is static. Any value a previous start downloaded or
        // loaded is dropped.
        typeof(GameSettings).GetField("settingsData", StaticField).SetValue(null, new GameSettingsData());
    }

    // Starts (or restarts, keeping PlayerPrefs) the program on a device without network.
    static void StartOffline(Play play)
    {
        EngineHost.Reset();
        EngineHost.internetReachability = NetworkReachability.NotReachable;
        // Reachability is set before GameConsole.Start, so the program's first download attempt
        // already sees no network.
        play.console = GameConsole.Start();
    }

    static void Offline(Action step)
    {
        // Passed to Buy as the around step, so only the buying step runs without network.
        // Reachability is not restored afterwards.
        EngineHost.internetReachability = NetworkReachability.NotReachable;
        step();
    }

    // Runs the action while the store's answers of that kind don't reach the game.
    internal static void Silencing(string storeEvent, Action action)
    {
        FieldInfo field = typeof(GoogleIABManager).GetField(storeEvent, StaticField);
        // The field holds the delegate of every current subscriber. Setting it to null makes a
        // raise of that event reach nobody.
        object handlers = field.GetValue(null);
        field.SetValue(null, null);
        try
        {
            action();
        }
        finally
        {
            // Runs even if the action throws. Handlers subscribed during the action are discarded,
            // because the saved delegate is put back whole.
            field.SetValue(null, handlers);
        }
    }

    static void Raise(string storeEvent, params object[] args)
    {
        ((Delegate)typeof(GoogleIABManager).GetField(storeEvent, StaticField).GetValue(null)).DynamicInvoke(args);
    }

    internal static GooglePurchase Purchase(string sku, int state = 0, string signature = "signed")
    {
        // The sku is pasted into the JSON unescaped. Purchase("ship.3") gives
        // {"productId":"ship.3","orderId":"GPA.ship.3","purchaseState":0}.
        return new GooglePurchase
        {
            productId = sku,
            signature = signature,
            originalJson = "{\"productId\":\"" + sku + "\",\"orderId\":\"GPA." + sku + "\",\"purchaseState\":" + state + "}",
        };
    }

    // The store tells the game the purchase went through (as after the player paid) and the game
    // has a second for the server's check.
    internal static void Paid(Play play, GooglePurchase purchase)
    {
        Raise("purchaseSucceededEvent", purchase);
        play.Do("wait 1");
    }

    static void Tap(Play play, Component item)
    {
        UICamera.Tap(item.gameObject);
        // One second lets the game react to the tap before the next step.
        play.Do("wait 1");
    }

    // Plays a level until it fails and offers a save (out of time: level 10 runs out; out of moves:
    // level 9 ends as its last move does), the free saves already used up.
    static void SaveMeOffered(Play play, string sku)
    {
        // For time the level's timer must expire. For moves the test ends the game directly, so no
        // timer wait is needed.
        int level = sku == "time" ? 10 : 9;
        // Levels 1 to level-1 are marked passed and the target level open, so its node can be
        // tapped. For "time" that is levels 1 to 9 passed and 10 open.
        for (int passed = 1; passed < level; passed++)
        {
            LevelStateManager.Instance.SetState(passed, NodeState.PASSED);
        }
        LevelStateManager.Instance.SetState(level, NodeState.OPEN);
        // Marking every free save as used makes the game offer the paid save instead of a free
        // one.
        PlayerPrefs.SetInt("outOfTimeFree", GameSettings.saveMeTimeFree);
        PlayerPrefs.SetInt("outOfMovesFree", GameSettings.saveMeMovesFree);
        // Saved before play.Start so the started game reads these values.
        PlayerPrefs.Save();
        play.Start();
        play.Do("call MainScreenView.OnPlayEvent");
        play.Do("tap Node " + level);
        play.Do("call LevelStartPopup.OnClickButton");
        if (sku == "time")
        {
            // Waiting ten seconds past the level's time limit is enough for the out-of-time
            // failure to trigger.
            play.Do("wait " + (GameController.Instance.levelData.finishLevelUnderNSeconds + 10));
        }
        else
        {
            GameController.Instance.GameOver(FailType.OutOfMoves);
            play.Do("wait 2");
        }
        // The shown price proves the popup offers the paid save, not a free one.
        Assert.Contains("priceLabel: 0.99 USD", play.Do("show"));
    }

    /// <summary>
    /// Goes where the player buys sku and buys it there, the buying step run through around if
    /// given; returns whether the game has granted it.
    /// </summary>
    static Func<bool> Buy(Play play, string sku, Action<Action> around = null)
    {
        Action buy;
        Func<bool> granted;
        // Each case leaves buy as the single paying action and granted as the check that reads the
        // game's state afterwards.
        switch (sku)
        {
            case "moves":
            case "time":
                SaveMeOffered(play, sku);
                LevelData level = GameController.Instance.levelData;
                // Read before buying, so granted compares against the old value. With 60 seconds
                // the grant needs 91; with 20 moves it needs 30. level refers to the same
                // levelData object, so later changes to it are seen.
                int limit = sku == "time" ? level.finishLevelUnderNSeconds : level.finishLevelUnderNSteps;
                buy = () => play.Do("call SaveMePopup.OnBuyEvent");
                // The limit grows by the product's amount (a second more for time) and the level
                // goes on: the popup closed, the board open to moves.
                granted = () => (sku == "time" ? level.finishLevelUnderNSeconds == limit + 31 : level.finishLevelUnderNSteps == limit + 10)
                    && !play.Do("show").Contains("saveMePopup") && !GameController.Instance.aboveBoardBlocker.activeSelf;
                break;
            case "remove_ads":
                buy = () => play.Do("call MainScreenView.OnRemoveAdsEvent");
                granted = () => UnityAdsController.Instance.IsAdsRemoved;
                break;
            case "bozon":
                play.Do("call MainViewManager.OnLevelsViewEvent");
                // Taking three energy leaves the bar below full. Only a real refill can make
                // granted true.
                EnergySystem.Instance.currentEnergy -= 3;
                play.Do("call EnergySystemShow.OnAddEnergyEvent");
                buy = () => play.Do("call EnergyRefillPopup.OnFillEnergyEvent");
                granted = () => EnergySystem.Instance.currentEnergy == EnergySystem.GetMaxEnergy();
                break;
            case "ship.3":
                play.Do("call MainViewManager.OnShopViewEvent");
                play.Do("tap shopView/shopTabManager/shipItemTab");
                ShipItemShow ship = MainViewManager.Instance.shopView.GetComponentsInChildren<ShipItemShow>().First(i => i.shipItem.shipData.sku == sku);
                // The first tap runs outside around, during navigation. Only the second tap, the
                // purchase, is wrapped.
                Tap(play, ship);
                buy = () => Tap(play, ship);
                granted = () => ShipOf(sku).isBought == 1 && ShipsController.Instance.CurrentShip == ShipOf(sku);
                break;
            default:
                // Passing the level where the character becomes available unlocks it in the shop
                // before it is tapped.
                LevelStateManager.Instance.SetState(CharacterOf(sku).characterData.levelAvailable, NodeState.PASSED);
                play.Do("call MainViewManager.OnShopViewEvent");
                Tap(play, MainViewManager.Instance.shopView.GetComponentsInChildren<CharacterItemShow>().First(i => i.playerCharacter.characterData.sku == sku));
                buy = () => play.Do("call PlayerSelectPopup.OnBuyCharecter");
                granted = () => CharacterOf(sku).isBouth == 1 && PlayersController.Instance.CurrentCharacter == CharacterOf(sku);
                break;
        }
        (around ?? (step => step()))(buy);
        // A predicate rather than a bool, so a test can check the grant before and after a store
        // answer.
        return granted;
    }

    [Fact]
    public void SettingsDownloadedAtStartAreCachedForTheNextStartOffline()
    {
        using (Play play = new Play(false))
        {
            // Starting from default settings means showInAppPurchases can only be true because the
            // download succeeded.
            FreshSettings();
            play.Start();
            // The server's settings show in-app purchases; the game's defaults don't.
            Assert.True(GameSettings.showInAppPurchases);
            Assert.Contains("\"showInAppPurchases\":1", PlayerPrefs.GetString("gameSettings"));

            FreshSettings();
            // Settings are reset again, so after this offline start the value can only come from
            // the PlayerPrefs copy.
            StartOffline(play);
            Assert.True(GameSettings.showInAppPurchases);
            PlayerCharacter character = PlayersController.Instance.playerCharacterList[0];
            Ship ship = ShipsController.Instance.shipList[0];
            OtherPurchase other = AdditionalController.Instance.otherPurchaseList[0];
            // Five seconds offline must not rebuild the lists; the same ship object is still
            // first.
            play.Do("wait 5");
            Assert.Same(ship, ShipsController.Instance.shipList[0]);

            // Back online, the waiting download lands within a second and rebuilds the lists.
            EngineHost.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            // New objects at the head of all three lists show they were rebuilt from the download,
            // which must hold 6 characters and 7 ships.
            play.Do("wait 1");
            Assert.NotSame(character, PlayersController.Instance.playerCharacterList[0]);
            Assert.NotSame(ship, ShipsController.Instance.shipList[0]);
            Assert.NotSame(other, AdditionalController.Instance.otherPurchaseList[0]);
            Assert.Equal(6, PlayersController.Instance.playerCharacterList.Count);
            Assert.Equal(7, ShipsController.Instance.shipList.Count);
        }
    }

    [Fact]
    public void CatalogueIsFetchedPricedAndKeptWhenNotModified()
    {
        using (Play play = new Play())
        {
            ProductsCache inventory = ShopManager.Instance.currentInventory;
            // The cached catalogue in PlayerPrefs holds the remove_ads product, and the shop shows
            // store prices.
            Assert.Equal(CatalogueTime, inventory.lastUpdate);
            Assert.Contains("remove_ads", PlayerPrefs.GetString("inventory_cached"));
            play.Do("call MainViewManager.OnShopViewEvent");
            play.Do("tap shopView/shopTabManager/shipItemTab");
            string shop = play.Do("show");
            Assert.Contains("priceShip: 0.99 USD", shop);
            Assert.Contains("priceShip: 5.99 USD", shop);

            // Asked again with its update time, the server answers 304 and the priced list stays.
            Product[] products = inventory.products;
            // Assert.Same on the array shows the products were kept, not parsed again, when the
            // server answers 304.
            play.Do("call ShopManager.FetchProducts");
            Assert.Same(products, ShopManager.Instance.currentInventory.products);
            Assert.Equal("1.99 USD", ShopManager.Instance.GetPriceBySku("remove_ads"));
        }
    }

    [Fact]
    public void WithNothingFetchedOrCachedTheBundledCatalogueShowsWithoutPrices()
    {
        using (Play play = new Play(false))
        {
            StartOffline(play);
            // lastUpdate 0 marks the bundled catalogue of 14 products. Without store prices, the
            // ship price shows the lbl_price_n_a text key.
            Assert.Equal(14, ShopManager.Instance.GetCurrentProducts().Length);
            Assert.Equal(0, ShopManager.Instance.currentInventory.lastUpdate);
            play.Do("call MainViewManager.OnShopViewEvent");
            play.Do("tap shopView/shopTabManager/shipItemTab");
            Assert.Contains("priceShip: lbl_price_n_a", play.Do("show"));

            EngineHost.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            play.Do("wait 1");
            // Once back online, the fetch replaces the bundled catalogue within a second and the
            // store price is applied.
            Assert.Equal(CatalogueTime, ShopManager.Instance.currentInventory.lastUpdate);
            Assert.Equal("0.99 USD", ShopManager.Instance.GetPriceBySku("ship.2"));
        }
    }

    [Theory]
    [InlineData("moves", false)]
    [InlineData("time", false)]
    [InlineData("remove_ads", false)]
    [InlineData("bozon", false)]
    [InlineData("ship.3", false)]
    [InlineData("char.3", false)]
    [InlineData("remove_ads", true)]
    public void UnpaidOrOfflinePurchaseIsRefusedWithAMessageAndGrantsNothing(string sku, bool offline)
    {
        using (Play play = new Play())
        {
            // Clearing analytics first means events from starting the game don't count.
            GameAnalyticsSDK.GameAnalytics.events.Clear();
            // Only remove_ads is also tried offline. The offline case shows a no-access message;
            // the unpaid case shows the general failure message.
            Func<bool> granted = Buy(play, sku, offline ? Offline : null);
            Assert.Contains(offline ? "lblText: const_error_noAccess" : "lblText: const_all_purchase_fail", play.Do("show"));
            // The waiting blocker must be gone once the refusal shows.
            Assert.DoesNotContain("blockerPopupPrefab", play.Do("show"));
            Assert.False(granted());
            Assert.Empty(Business);
        }
    }

    [Theory]
    [InlineData("moves", 99, true)]
    [InlineData("time", 99, true)]
    [InlineData("remove_ads", 199, false)]
    [InlineData("bozon", 99, true, "ENERGY_FILL:sessionNumber 1")]
    [InlineData("ship.3", 199, false)]
    [InlineData("char.3", 99, false)]
    public void PaidPurchaseIsValidatedConsumedAndGranted(string sku, int cents, bool consumable, string design = null)
    {
        using (Play play = new Play())
        {
            GameAnalyticsSDK.GameAnalytics.events.Clear();
            // The game asks the store to consume what it used up; the stand-in store, which never
            // sold it, answers "not owned", so the request shows as that answer.
            List<string> consumed = new List<string>();
            // Unsubscribed in finally, because the static event would otherwise carry this handler
            // into later tests.
            Action<string> onConsumed = answer => consumed.Add(answer);
            GoogleIABManager.consumePurchaseFailedEvent += onConsumed;
            try
            {
                Func<bool> granted = Buy(play, sku, step => Silencing("purchaseFailedEvent", step));
                Assert.False(granted());
                Paid(play, Purchase(sku));
                Assert.True(granted());
                // For moves the expected entry reads "Business USD 99 moves moves Shop".
                Assert.Equal(new[] { "Business USD " + cents + " " + sku + " " + sku + " Shop" }, Business);
                // Consumables must trigger a consume request, seen as a "not owned" answer that
                // names the sku. Non-consumables must not.
                Assert.Equal(consumable, consumed.Any(answer => answer.Contains(sku)));
                if (design != null)
                {
                    Assert.Contains("Design " + design, GameAnalyticsSDK.GameAnalytics.events);
                }
                Assert.DoesNotContain("popup: blockerPopupPrefab", play.Do("show"));
            }
            finally
            {
                GoogleIABManager.consumePurchaseFailedEvent -= onConsumed;
            }
        }
    }

    [Theory]
    [InlineData(1, "signed", "remove_ads")]
    [InlineData(0, "", "remove_ads")]
    [InlineData(0, "signed", "noads")]
    public void PurchaseTheServerRejectsIsNotGranted(int state, string signature, string storeSku)
    {
        using (Play play = new Play())
        {
            Func<bool> granted = Buy(play, "remove_ads", step => Silencing("purchaseFailedEvent", step));
            // Each case breaks one property the server checks: purchase state 1, an empty
            // signature, or a store sku (noads) other than the one bought.
            Paid(play, Purchase(storeSku, state, signature));
            Assert.Contains("lblText: const_transaction_not_valid", play.Do("show"));
            Assert.False(granted());
        }
    }

    [Fact]
    public void RestoreGrantsOwnedItemsAgain()
    {
        using (Play play = new Play())
        {
            GameAnalyticsSDK.GameAnalytics.events.Clear();
            Silencing("queryInventorySucceededEvent", () => play.Do("call AdditionalController.OnRestorePurchaseClick"));
            // The empty second list stands for the sku details this event also carries.
            Raise("queryInventorySucceededEvent", new List<GooglePurchase> { Purchase("ship.3"), Purchase("remove_ads") }, new List<GoogleSkuInfo>());
            play.Do("wait 1");
            Assert.Equal(1, ShipOf("ship.3").isBought);
            Assert.Equal("Ship_1", ShipsController.Instance.CurrentShip.shipData.workName);
            Assert.True(UnityAdsController.Instance.IsAdsRemoved);
            Assert.Contains("lblText: const_all_purchase_restore_succeded", play.Do("show"));
            // Restored items are granted without counting as sales.
            Assert.Empty(Business);
        }
    }

    [Fact]
    public void RestoreWithNothingOwnedIsReportedAfterTheTimeout()
    {
        using (Play play = new Play())
        {
            play.Do("call MainViewManager.OnShopViewEvent");
            play.Do("tap shopView/shopTabManager/otherItemTab");
            MainViewManager.Instance.shopView.GetComponentsInChildren<AdditionalItem>().First(i => i.ThisPurchase.purcaseInfo.sku == "restore").OnClicButton();
            // Two seconds before the timeout the blocker still shows. By the timeout the no-item
            // message replaces it.
            play.Do("wait " + (GameSettings.restoreTimeOut - 2));
            Assert.Contains("popup: blockerPopupPrefab", play.Do("show"));
            play.Do("wait 2");
            string screen = play.Do("show");
            Assert.Contains("lblText: const_all_purchase_no_item", screen);
            Assert.DoesNotContain("blockerPopupPrefab", screen);
        }
    }
    [Theory]
    [InlineData("{\"s\":\"ship.2\"}")]
    [InlineData("{\"s\":\"ship.2\",\"pr\":[{\"ex\":1}]}")]
    public void AProductWithoutPricesParsesWithoutAPrice(string json)
    {
        // Neither a missing "pr" nor a "pr" entry holding only "ex" gives the product a price.
        Product product = json.toObject<Product>();
        Assert.Equal("ship.2", product.sku);
        Assert.Null(product.externalPrice);
    }
}

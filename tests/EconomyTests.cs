/*
 * Tests of energy, characters, ships, shop screens and notifications, each run inside a Play
 * session. Most steps go through play.Do commands such as call, tap, show, wait, pause and resume,
 * and the text from show is searched for label lines. Other steps set singletons such as
 * EnergySystem, PlayersController and LevelStateManager directly. play.Start checks what survives
 * a restart. Age moves a saved refill start back in PlayerPrefs, so refill over time can be tested
 * without waiting, and Delay gives one refill period in seconds.
 */
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class EconomyTests
{
    static PlayerCharacter Character(string name)
    {
        // Returns the entry whose workName matches, or null when none does (List.Find).
        return PlayersController.Instance.playerCharacterList.Find(p => p.characterData.workName == name);
    }

    static Ship ShipOf(string name)
    {
        return ShipsController.Instance.shipList.Find(s => s.shipData.workName == name);
    }

    static string Current()
    {
        return PlayersController.Instance.CurrentCharacter.characterData.workName;
    }

    // A touch on the shop's item of that character or ship, as the player gives it: the shop lists
    // them in order, so Characte_N and Ship_N are the N-th items.
    static void TapCharacter(Play play, string name)
    {
        // For example, Characte_3 becomes "tap characterItem(Clone)#3". The name must begin with
        // the full Characte_ prefix, or the wrong suffix is cut off, or Substring throws if the
        // name is shorter.
        play.Do("tap characterItem(Clone)#" + name.Substring("Characte_".Length));
    }

    static void TapShip(Play play, string name)
    {
        // For example, Ship_7 becomes "tap shipItem(Clone)#7".
        play.Do("tap shipItem(Clone)#" + name.Substring("Ship_".Length));
    }

    // Moves the stored start of a character's running refill back, as if that much time had passed.
    static void Age(string name, int seconds)
    {
        string key = name + "_restoreTimer";
        // Subtracting moves the stored timestamp earlier. For example, 2 * Delay + 30 means two
        // full periods have passed and 30 seconds of a third. Save writes it so that the next
        // play.Start reads it.
        PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key) - seconds);
        PlayerPrefs.Save();
    }

    static int Delay
    {
        // Converts the setting from minutes to seconds; a setting of 10 would give 600.
        get { return GameSettings.energyRebootTimeMin * 60; }
    }

    [Fact]
    public void NewPlayerStartsFullAndStartingALevelSpendsItsCost()
    {
        using (Play play = new Play())
        {
            // The levels view is opened so that show lists the energy label.
            play.Do("call MainScreenView.OnPlayEvent");
            Assert.Contains("energyLabel: 10/10", play.Do("show"));
            play.Do("tap Node 1");
            play.Do("call LevelStartPopup.OnClickButton");
            // Tap node 1, press start and wait for the level to load. The level's energy cost
            // comes off the full 10.
            play.Do("wait 5");
            int left = 10 - LevelManager.Instance.GetLevel(1).energy;
            Assert.Equal(left, EnergySystem.Instance.currentEnergy);
            Assert.Contains("energyLabel: " + left + "/10", play.Do("show"));

            // After a restart, the spent energy is still spent.
            play.Start();
            play.Do("call MainScreenView.OnPlayEvent");
            Assert.Contains("energyLabel: " + left + "/10", play.Do("show"));
            int second = TimeUtils.GetTimeStamp();
            // Waits for the timestamp to reach the next whole second, so the timer is read just
            // after a second boundary.
            while (TimeUtils.GetTimeStamp() == second)
            {
                Thread.Sleep(20);
            }
            play.Do("wait 0.1");
            // A refill that began moments ago shows one minute less than a full period and 50 to
            // 59 seconds; with a Delay of 600 this would be 09:5x.
            Assert.Matches("timeLabel: " + (Delay / 60 - 1).ToString("00") + ":5[0-9]", play.Do("show"));
        }
    }

    [Fact]
    public void NotificationsAreScheduledOnPauseAndQuitAndClearedOnResume()
    {
        using (Play play = new Play())
        {
            // Spending 4 of the 10 energy starts a refill.
            EnergySystem.Instance.currentEnergy -= 4;
            play.Do("pause");
            // Pausing schedules ids 2, 3 and 4 (the day reminders below) and 5, the refill notice.
            // Id 5 comes due after the four periods that 4 points need, less the up to 2 seconds
            // already gone.
            Assert.Equal(new[] { 2, 3, 4, 5 }, LocalNotifications.Pending.Keys.OrderBy(id => id));
            Assert.InRange(LocalNotifications.Pending[5].delaySeconds, 4 * Delay - 2, 4 * Delay);
            DateTime now = DateTime.Now;
            int[] days = { 1, 3, 5 };
            for (int i = 0; i < 3; i++)
            {
                int delay = LocalNotifications.Pending[2 + i].delaySeconds;
                // Reminder i must fall within a day of 1, 3 or 5 days away; for example, the day-3
                // delay lies between 2 and 4 days.
                Assert.InRange(delay, (days[i] - 1) * 86400, (days[i] + 1) * 86400);
                // Each reminder must also land within 2 seconds of the pushTimerTime time of day.
                Assert.InRange(Math.Abs((now.AddSeconds(delay).TimeOfDay - TimeSpan.FromSeconds(GameSettings.pushTimerTime)).TotalSeconds), 0, 2);
            }
            play.Do("resume");
            // Resuming clears every pending notice, and quitting schedules the same four again.
            Assert.Empty(LocalNotifications.Pending);
            EngineHost.Quit();
            Assert.Equal(new[] { 2, 3, 4, 5 }, LocalNotifications.Pending.Keys.OrderBy(id => id));
        }
    }

    [Fact]
    public void RefillNoticesTakeOneIdPerRefillingCharacterAndSkipFullOnes()
    {
        using (Play play = new Play())
        {
            LevelStateManager.Instance.SetState(17, NodeState.PASSED);
            PlayersController.Instance.UnlockAllCharacter();
            EnergySystem.Instance.currentEnergy -= 1;
            PlayersController.Instance.CurrentCharacter = Character("Characte_3");
            // Characte_1 is short 1 point and Characte_3 is short 3, while the other characters
            // are full.
            EnergySystem.Instance.currentEnergy -= 3;
            EngineHost.Pause(true);
            // Each refilling character takes one id from 5 up. Here id 5 is about one Delay away
            // and id 6 about three, and full characters take no id.
            Assert.Equal(new[] { 2, 3, 4, 5, 6 }, LocalNotifications.Pending.Keys.OrderBy(id => id));
            Assert.InRange(LocalNotifications.Pending[5].delaySeconds, Delay - 2, Delay);
            Assert.InRange(LocalNotifications.Pending[6].delaySeconds, 3 * Delay - 2, 3 * Delay);
        }
    }

    [Fact]
    public void NotificationsToggleInSettingsPersistsAndStopsScheduling()
    {
        using (Play play = new Play())
        {
            play.Do("call MainScreenView.OnSettingsEvent");
            GameObject check = MainViewManager.Instance.settingsView.GetComponent<SettingsView>().checkNotifications;
            // The tick starts hidden and shows after the toggle. After the restart IsAllowed is
            // false, so a shown tick goes with notifications off.
            Assert.False(check.activeSelf);
            play.Do("call SettingsView.OnNotificationsEvent");
            Assert.True(check.activeSelf);
            // The restart checks that the choice was saved.
            play.Start();
            Assert.False(LocalNotificationsManager.Instance.IsAllowed);
            EnergySystem.Instance.currentEnergy -= 4;
            EngineHost.Pause(true);
            // With notifications off, spending energy and pausing schedule nothing.
            Assert.Empty(LocalNotifications.Pending);
            play.Do("call MainScreenView.OnSettingsEvent");
            Assert.True(MainViewManager.Instance.settingsView.GetComponent<SettingsView>().checkNotifications.activeSelf);
        }
    }

    [Fact]
    public void NewInstallOwnsTheFirstCharacterAndShipAndTheShopTabsListEveryItemWithItsState()
    {
        using (Play play = new Play())
        {
            // Every configured character has an entry, in configuration order, but only Characte_1
            // and Ship_1 are owned and current.
            Assert.Equal(GameSettings.charactersData.charecterList.Select(c => c.workName),
                PlayersController.Instance.playerCharacterList.Select(p => p.characterData.workName));
            Assert.Equal(new[] { "Characte_1" }, PlayersController.Instance.playerCharacterList.Where(p => p.isBouth == 1).Select(p => p.characterData.workName));
            Assert.Equal("Characte_1", Current());
            Assert.Equal(new[] { "Ship_1" }, ShipsController.Instance.shipList.Where(s => s.isBought == 1).Select(s => s.shipData.workName));
            Assert.Equal("Ship_1", ShipsController.Instance.CurrentShip.shipData.workName);

            LevelStateManager.Instance.SetState(17, NodeState.PASSED);
            play.Do("call MainScreenView.OnPlayEvent");
            // Once level 17 is passed, tapping node 10's character-or-ship frame opens the shop
            // view.
            play.Do("tap Node 10/characterOrShipRoot/charOrShipFrame");
            string shop = play.Do("show");
            Assert.StartsWith("view: shopView", shop);
            foreach (CharacterData data in GameSettings.charactersData.charecterList)
            {
                // Each item shows its name key and its own full energy; a character with maxEnergy
                // 15 would show "energyLabel: 15/15".
                Assert.Contains("titleLabel: const_" + data.workName + "\n  energyLabel: " + data.maxEnergy + "/" + data.maxEnergy, shop);
            }
            // Only the current character's item shows the active label, and four items show the
            // level-unlock button.
            Assert.Single(Lines(shop, "buuttonActiveLabel: lbl_playerselected_active"));
            Assert.Equal(4, Lines(shop, "buttonLabel: lbl_playerselected_level_unlock").Length);
            Assert.Contains("priceCharacter: " + ShopManager.Instance.GetPriceBySku("char.3"), shop);
            // Characte_2's item must be the focussed one.
            Assert.True(MainViewManager.Instance.shopView.GetComponentsInChildren<CharacterItemShow>()
                .Single(i => i.playerCharacter.characterData.workName == "Characte_2").IsFocussed);

            play.Do("tap shopView/shopTabManager/shipItemTab");
            shop = play.Do("show");
            // After the tab switch no character title is left, so the text shows only the ship
            // tab.
            Assert.DoesNotContain("const_Characte_", shop);
            foreach (ShipData data in GameSettings.shipsData.shipList)
            {
                Assert.Contains("titleLabel: lbl_" + data.workName + "_name", shop);
            }
            Assert.Single(Lines(shop, "buuttonActiveLabel: lbl_playerselected_active"));
            // Every ship except the owned Ship_1 offers btn_early_unlock.
            Assert.Equal(GameSettings.shipsData.shipList.Count - 1, Lines(shop, "buttonLabel: btn_early_unlock").Length);
            Assert.Contains("priceShip: " + ShopManager.Instance.GetPriceBySku("ship.2"), shop);

            play.Do("tap shopView/shopTabManager/otherItemTab");
            shop = play.Do("show");
            // On the other tab no ship title remains, and each OtherPurchase shows its title.
            Assert.DoesNotContain("lbl_Ship_", shop);
            foreach (OtherPurchase other in AdditionalController.Instance.otherPurchaseList)
            {
                Assert.Contains("title: lbl_" + other.purcaseInfo.workName, shop);
            }
        }
    }

    static string[] Lines(string text, string line)
    {
        // Counts only lines that equal the label once trimmed. Contains would also match longer
        // lines that merely start with it.
        return text.Split('\n').Where(l => l.Trim() == line).ToArray();
    }

    [Fact]
    public void FreeCharacterAndShipOfAPassedLevelUnlockWithTheirViewsWhenTheMapOpens()
    {
        using (Play play = new Play())
        {
            LevelStateManager.Instance.SetState(10, NodeState.PASSED);
            LevelStateManager.Instance.SetState(17, NodeState.PASSED);
            LevelStateManager.Instance.SetState(18, NodeState.PASSED);
            play.Do("call MainScreenView.OnPlayEvent");
            string shown = play.Do("show");
            // Passing levels 10, 17 and 18 and opening the map shows Characte_2's unlock view
            // first. Characte_2 is already owned then, and Characte_3 is not.
            Assert.StartsWith("view: unlockCharacterView", shown);
            Assert.Contains("characterTitle: const_Characte_2", shown);
            Assert.Equal(1, Character("Characte_2").isBouth);
            Assert.Equal(0, Character("Characte_3").isBouth);
            // The button selects Characte_2, and the ship unlock view for Ship_2 follows; after
            // its button the shop opens.
            play.Do("call CharacterUnlockView.OnGreateButtonClick");
            Assert.Equal("Characte_2", Current());

            shown = play.Do("show");
            Assert.StartsWith("view: unlockShipView", shown);
            Assert.Contains("characterTitle: lbl_Ship_2_name", shown);
            Assert.Equal(1, ShipOf("Ship_2").isBought);
            play.Do("call ShipUnlockView.OnGreateButtonClick");
            Assert.Equal("Ship_2", ShipsController.Instance.CurrentShip.shipData.workName);
            Assert.StartsWith("view: shopView", play.Do("show"));

            play.Start();
            play.Do("call MainScreenView.OnPlayEvent");
            // After a restart the map opens straight onto the levels view: the unlocks are not
            // shown again and both choices were kept.
            Assert.StartsWith("view: levelsView", play.Do("show"));
            Assert.Equal("Characte_2", Current());
            Assert.Equal("Ship_2", ShipsController.Instance.CurrentShip.shipData.workName);
        }
    }

    [Fact]
    public void OwnedCharactersAndShipsAreChosenInTheShopAndPaidOnesGoToTheStore()
    {
        using (Play play = new Play())
        {
            LevelStateManager.Instance.SetState(10, NodeState.PASSED);
            LevelStateManager.Instance.SetState(17, NodeState.PASSED);
            play.Do("call MainViewManager.OnShopViewEvent");
            TapCharacter(play, "Characte_2");
            Assert.Contains("popup: playerSelectPopup", play.Do("show"));
            // Characte_2 is free once level 10 is passed. The buy call chooses it and leaves no
            // popup open.
            play.Do("call PlayerSelectPopup.OnBuyCharecter");
            Assert.DoesNotContain("popup:", play.Do("show"));
            Assert.Equal("Characte_2", Current());
            Assert.Equal(1, Character("Characte_2").isBouth);
            TapCharacter(play, "Characte_1");
            Assert.Equal("Characte_1", Current());

            TapCharacter(play, "Characte_3");
            // Characte_3 is paid. The buy call opens the confirm popup and changes neither
            // ownership nor the current character.
            play.Do("call PlayerSelectPopup.OnBuyCharecter");
            Assert.Contains("popup: confirmPopupPrefab", play.Do("show"));
            Assert.Equal(0, Character("Characte_3").isBouth);
            Assert.Equal("Characte_1", Current());
            play.Do("call PopupStack.CloseAllPopup");

            play.Do("tap shopView/shopTabManager/shipItemTab");
            TapShip(play, "Ship_3");
            // Two taps on Ship_3 bring up the confirm popup, while Ship_3 stays unowned and Ship_1
            // stays current.
            TapShip(play, "Ship_3");
            Assert.Contains("popup: confirmPopupPrefab", play.Do("show"));
            Assert.Equal(0, ShipOf("Ship_3").isBought);
            Assert.Equal("Ship_1", ShipsController.Instance.CurrentShip.shipData.workName);
        }
    }

    [Fact]
    public void ClearHistoryAfterTheDeveloperUnlockGoesBackToANewInstall()
    {
        using (Play play = new Play())
        {
            play.Do("call MainScreenView.OnSettingsEvent");
            play.Do("call MainViewManager.OnDeveloperViewEvent");
            // The developer button unlocks enough that the shop shows five choose buttons.
            play.Do("call DeveloperController.OnClickButoon");
            play.Do("call MainViewManager.OnShopViewEvent");
            Assert.Equal(5, Lines(play.Do("show"), "buttonLabel: btn_playerselected_choose").Length);
            TapCharacter(play, "Characte_6");
            Assert.Equal("Characte_6", Current());
            play.Do("tap shopView/shopTabManager/shipItemTab");
            TapShip(play, "Ship_7");
            Assert.Equal("Ship_7", ShipsController.Instance.CurrentShip.shipData.workName);
            EnergySystem.Instance.currentEnergy -= 5;

            play.Do("call MainViewManager.OnSettingsViewEvent");
            play.Do("call SettingsView.OnClearHistoryEvent");
            // The checks run twice, before and after a restart, so the cleared state must hold
            // both in memory and as saved.
            for (int start = 0; start < 2; start++)
            {
                Assert.Equal(new[] { "Characte_1" }, PlayersController.Instance.playerCharacterList.Where(p => p.isBouth == 1).Select(p => p.characterData.workName));
                Assert.Equal("Characte_1", Current());
                Assert.Equal(new[] { "Ship_1" }, ShipsController.Instance.shipList.Where(s => s.isBought == 1).Select(s => s.shipData.workName));
                Assert.Equal("Ship_1", ShipsController.Instance.CurrentShip.shipData.workName);
                // Characte_6 is back at 30, the value an untouched Characte_6 reports in
                // AnotherCharactersEnergyIsItsOwn.
                Assert.Equal(30, Character("Characte_6").currentEnergy);
                play.Start();
            }
        }
    }

    /// <summary>
    /// Row 1: 10 - 5 = 5, two periods add 2 to make 7, and 30 seconds into the third period the
    /// timer reads 30. Row 2: no full period, 590 seconds gone. Row 3: 8 + 5 would pass 10, so
    /// energy stops at 10 with no timer running.
    /// </summary>
    [Theory]
    [InlineData(5, 2, 30, 7, 30)]
    [InlineData(5, 0, 590, 5, 590)]
    [InlineData(2, 5, 0, 10, 0)]
    public void EnergyComesBackOnePointPerPeriodAcrossARestart(int spent, int periods, int seconds, int energy, int timer)
    {
        using (Play play = new Play())
        {
            EnergySystem.Instance.currentEnergy -= spent;
            // One start before Age and one after it, so the refill is computed on load from the
            // moved timestamp.
            play.Start();
            Age("Characte_1", periods * Delay + seconds);
            play.Start();
            Assert.Equal(energy, EnergySystem.Instance.currentEnergy);
            // The upper bound allows up to 2 seconds to pass during the test.
            Assert.InRange(EnergySystem.Instance.RestoreTimer, timer, timer + 2);
            // A refill clock runs only while energy is below 10.
            Assert.Equal(energy < 10, Character("Characte_1").restoreTimer > 0);
            play.Do("call MainScreenView.OnPlayEvent");
            Assert.Contains("energyLabel: " + energy + "/10", play.Do("show"));
        }
    }

    [Fact]
    public void EachCharacterRefillsOnItsOwnClock()
    {
        using (Play play = new Play())
        {
            LevelStateManager.Instance.SetState(10, NodeState.PASSED);
            play.Do("call MainViewManager.OnShopViewEvent");
            TapCharacter(play, "Characte_2");
            play.Do("call PlayerSelectPopup.OnBuyCharecter");
            // Characte_2 spends 6 of its own energy. Characte_1 is then chosen and is still full,
            // and only Characte_2 is aged.
            EnergySystem.Instance.currentEnergy -= 6;
            TapCharacter(play, "Characte_1");
            Assert.Equal(10, EnergySystem.Instance.currentEnergy);
            Age("Characte_2", 2 * Delay + 30);

            play.Start();
            play.Do("call MainScreenView.OnPlayEvent");
            // Characte_2's maximum is 15 (GetMaxEnergy below); 15 - 6 = 9, and two periods bring
            // it to 11.
            Assert.Equal(11, Character("Characte_2").currentEnergy);
            // The refill start sits 30 to 31 seconds back, the part of the third period already
            // run.
            Assert.InRange(TimeUtils.GetTimeStamp() - Character("Characte_2").restoreTimer, 30, 31);
            Assert.Contains("energyLabel: 10/10", play.Do("show"));
            play.Do("call MainViewManager.OnShopViewEvent");
            TapCharacter(play, "Characte_2");
            Assert.Equal(11, EnergySystem.Instance.currentEnergy);
            Assert.Equal(15, EnergySystem.GetMaxEnergy());
        }
    }

    [Fact]
    public void TheLevelStartCarouselChoosesOwnedCharactersSendsPaidOnesToTheStoreAndTooLittleEnergyOpensTheRefillPopup()
    {
        using (Play play = new Play())
        {
            play.Do("call LevelStateManager.SetState 10 PASSED");
            play.Do("call MainScreenView.OnPlayEvent");
            // Level 10 frees Characte_2, and its unlock view is closed so that the map can be
            // used.
            play.Do("call CharacterUnlockView.OnGreateButtonClick");
            play.Do("tap Node 1");
            play.Do("call LevelStartPopup.OnClickPrevious");
            Assert.Equal("Characte_1", Current());
            play.Do("call LevelStartPopup.OnClickNext");
            Assert.Equal("Characte_2", Current());
            play.Do("call LevelStartPopup.OnClickNext");
            // Next past Characte_2 moves onto the paid Characte_3 without making it current.
            Assert.Equal("Characte_2", Current());
            play.Do("call LevelStartPopup.OnClickButton");
            // Starting from a paid character goes to the store, which shows
            // const_all_purchase_fail here; Characte_3 stays unowned.
            Assert.Contains("lblText: const_all_purchase_fail", play.Do("show"));
            Assert.Equal(0, Character("Characte_3").isBouth);
            Assert.Equal("Characte_2", Current());
            play.Do("call ConfirmPopup.SM_OnYes");
            // The failure popup is closed and the carousel goes back to an owned character.
            play.Do("call LevelStartPopup.OnClickPrevious");

            // One point short of level 1's cost.
            EnergySystem.Instance.currentEnergy = LevelManager.Instance.GetLevel(1).energy - 1;
            play.Do("call LevelStartPopup.OnClickButton");
            string shown = play.Do("show");
            Assert.Contains("popup: energyRefillPopup", shown);
            Assert.Contains("fillPriceLabel: " + ShopManager.Instance.GetPriceBySku("bozon"), shown);
            // The refill popup opens over the levels view rather than leaving it.
            Assert.Equal("view: levelsView", shown.Split('\n')[0]);
            play.Do("call EnergyRefillPopup.OnAddEnergyCapacityEvent");
            // Buying more capacity raises the maximum to 20 and leaves current energy at 0.
            Assert.Equal(20, EnergySystem.GetMaxEnergy());
            Assert.Equal(0, EnergySystem.Instance.currentEnergy);
        }
    }

    [Theory]
    [InlineData(8, 450, 2)]
    [InlineData(8, 300, 1)]
    [InlineData(8, 299, 0)]
    [InlineData(1, 150, 1)]
    public void AWinGivesEnergyByItsStarsUpToTheLevelsCost(int level, int score, int reward)
    {
        using (Play play = new Play())
        {
            EnergySystem.Instance.currentEnergy -= 5;
            LevelData achieved = new LevelData();
            // achieved carries only the score; the level from LevelManager supplies the rest.
            achieved.earnNPoints = score;
            MainViewManager.Instance.OnLevelCompletedViewEvent(LevelManager.Instance.GetLevel(level), achieved);
            play.Do("wait 1");
            Assert.Equal(5 + reward, EnergySystem.Instance.currentEnergy);
        }
    }

    [Fact]
    public void AWatchedAdAndTheRenewButtonGiveEnergy()
    {
        using (Play play = new Play())
        {
            EnergySystem.Instance.currentEnergy -= 5;
            play.Do("call UnityAdsController.ShowRewardableAd rewardedVideo");
            Assert.Contains("popup: energyRewardPopup", play.Do("show"));
            // A rewarded ad adds adsEnergyReward and shows its popup.
            Assert.Equal(5 + GameSettings.adsEnergyReward, EnergySystem.Instance.currentEnergy);
            play.Do("call EnergyRewardPopup.OnCloseEvent");
            Assert.Equal(0, PopupStack.PopupsOpenCount());
            play.Do("call MainScreenView.OnSettingsEvent");
            play.Do("call SettingsView.OnRenewEnergy");
            Assert.Equal(10, EnergySystem.Instance.currentEnergy);
            // Renew refills Characte_1 to 10 and stops its refill clock.
            Assert.Equal(0, Character("Characte_1").restoreTimer);
            play.Do("call UnityAdsController.ShowRewardableAd rewardedVideo");
            // At full energy a second ad adds nothing.
            Assert.Equal(10, EnergySystem.Instance.currentEnergy);
        }
    }

    [Theory]
    [InlineData("Characte_6", 8, 25 + 5, 0)]
    [InlineData("Characte_5", 10, 0, 90 + 25)]
    [InlineData("Characte_3", 10, 0, 90)]
    public void TheChosenCharactersBonusAppliesInTheNextLevel(string character, int level, int moves, int seconds)
    {
        using (Play play = new Play())
        {
            play.Do("call MainScreenView.OnSettingsEvent");
            play.Do("call MainViewManager.OnDeveloperViewEvent");
            play.Do("call DeveloperController.OnClickButoon");
            play.Start();
            play.Do("call MainScreenView.OnPlayEvent");
            // Developer unlock, a restart, then the unlock view is closed so that any character
            // can be chosen.
            play.Do("call CharacterUnlockView.OnGreateButtonClick");
            play.Do("call MainViewManager.OnShopViewEvent");
            TapCharacter(play, character);
            play.Do("call MainViewManager.OnLevelsViewEvent");
            play.Do("tap Node " + level);
            play.Do("call LevelStartPopup.OnClickButton");
            play.Do("wait 3");
            // The cast reaches levelData, the level now being played.
            LevelData playing = ((GameController)GameController.Instance).levelData;
            Assert.Equal(level, playing.id);
            Assert.Equal(moves, playing.finishLevelUnderNSteps);
            Assert.Equal(seconds, playing.finishLevelUnderNSeconds);
        }
    }
    [Fact]
    public void AnotherCharactersEnergyIsItsOwn()
    {
        using (Play play = new Play())
        {
            PlayersController.Instance.UnlockAllCharacter();
            EnergySystem.Instance.currentEnergy -= 4;
            // Characte_6 reports its untouched 30, and Characte_1, current when 4 were spent,
            // reports 6.
            Assert.Equal(30, EnergySystem.Instance.GetEnergyByCharacter(Character("Characte_6").characterData));
            Assert.Equal(6, EnergySystem.Instance.GetEnergyByCharacter(Character("Characte_1").characterData));
        }
    }

    [Fact]
    public void ACharacterTappedOnTheLevelStartCarouselCallsItsHandlerOnce()
    {
        using (Play play = new Play())
        {
            LevelStateManager.Instance.SetState(17, NodeState.PASSED);
            play.Do("call MainScreenView.OnPlayEvent");
            play.Do("tap Node_1");
            CharacterItemShow item = UnityEngine.Object.FindObjectOfType<LevelStartPopup>().GetComponentsInChildren<CharacterItemShow>()
                .First(i => i.playerCharacter.characterData.workName == "Characte_3");
            int calls = 0;
            // The item's handler is replaced by a counter, so one OnClick must count exactly once.
            item.UpdateCharecterItem(item.playerCharacter, (pc, popup) => calls++);
            item.OnClick();
            Assert.Equal(1, calls);
        }
    }

    [Fact]
    public void ACharacterAddedByNewSettingsIsChosenByATapOnItsItem()
    {
        using (Play play = new Play())
        {
            var list = GameSettings.charactersData.charecterList;
            CharacterData last = list[list.Count - 1];
            // Dropping the last character and broadcasting SettingsDownloaded builds the shop and
            // levels views without it. The finally block restores the shared settings list even if
            // a step throws.
            list.Remove(last);
            try
            {
                Messenger.Broadcast("SettingsDownloaded");
                play.Do("call MainViewManager.OnShopViewEvent");
                play.Do("call MainViewManager.OnLevelsViewEvent");
            }
            finally
            {
                list.Add(last);
            }
            // A second broadcast with the character restored must add its item, and a tap on the
            // item's centre then chooses it.
            Messenger.Broadcast("SettingsDownloaded");
            PlayersController.Instance.UnlockAllCharacter();
            play.Do("call MainViewManager.OnShopViewEvent");
            MainViewManager.Instance.shopView.GetComponentsInChildren<CharacterItemShow>()
                .Single(i => i.playerCharacter.characterData.workName == last.workName).OnClickItemCenter();
            Assert.Equal(last.workName, Current());
        }
    }

    [Fact]
    public void ASavedShipMissingFromTheListFallsBackToTheFirst()
    {
        using (Play play = new Play())
        {
            var list = GameSettings.shipsData.shipList;
            ShipData first = list[0];
            // Without Ship_1 the saved ship is missing from the list, so the current ship falls
            // back to the new first ship, Ship_2. The finally block puts Ship_1 back at index 0.
            list.Remove(first);
            try
            {
                Messenger.Broadcast("SettingsDownloaded");
                Assert.Equal("Ship_2", ShipsController.Instance.CurrentShip.shipData.workName);
            }
            finally
            {
                list.Insert(0, first);
            }
        }
    }

    [Fact]
    public void OnlyThePlayersOwnShipPurchaseSelectsTheShip()
    {
        using (Play play = new Play())
        {
            // With the flag set, ship.3's completion selects Ship_3. The later ship.4 completion
            // marks Ship_4 bought but does not select it.
            ShipsController.Instance.OnClickToBuyShip = true;
            ShipsController.Instance.OnPurchaseComplete(ShopManager.Instance.Find("ship.3"));
            Assert.Equal("Ship_3", ShipsController.Instance.CurrentShip.shipData.workName);
            ShipsController.Instance.OnPurchaseComplete(ShopManager.Instance.Find("ship.4"));
            Assert.Equal(1, ShipOf("Ship_4").isBought);
            Assert.Equal("Ship_3", ShipsController.Instance.CurrentShip.shipData.workName);
        }
    }
}

/*
 * The online services' part of the scene: the Facebook login popup and buttons, the automatic
 * login prompt, the friends on the map, the progress-sync addresses, the leaderboard id, the ad
 * triggers of the level result views (an interstitial on entry, "watch ad" on request) and the
 * design event each AnaliticsEventTrigger reports.
 */
using System.Collections.Generic;
using UnityEngine;

public static partial class MainScene
{
    /// <summary>
    /// Entries in parts are keyed by owner type and field name, each with an array of component
    /// types. They are all added here, before the builder below is queued, so they are in place by
    /// the time that builder runs.
    /// </summary>
    static partial void SetupServices()
    {
        parts["FacebookController.loginCompletePopup"] = new[] { typeof(Popup), typeof(LoginCompletePopup) };
        parts["MainScreenView.buttonLogin"] = new[] { typeof(FacebookLoginButton) };
        parts["LevelMapUI.buttonLogin"] = new[] { typeof(FacebookLoginButton) };
        parts["AdvertisementTrigger.connectionErrorPopup"] = new[] { typeof(Popup), typeof(EnergyRewardPopup) };
        parts["AdvertisementTrigger.fullEnergyPopup"] = new[] { typeof(Popup) };
        // The lambda is only stored in built here, and its body runs when that entry is called
        // with a staging value. Each Part<T>(staging) call fetches the component of that type that
        // the lambda configures.
        built.Add(staging =>
        {
            ProgressSyncer syncer = Part<ProgressSyncer>(staging);
            // Both sync addresses are NetworkController.BASE_URL with a different last path
            // segment.
            syncer.getProgressDataUrl = NetworkController.BASE_URL + "progress/get";
            syncer.setProgressDataUrl = NetworkController.BASE_URL + "progress/set";
            Part<LeaderBoardsManager>(staging).leaderboardAndroidID = "levels";
            Root(staging, "FacebookControllerSyncPopup", typeof(FacebookControllerSyncPopup));
            // The friends loader sits under the level map's own object rather than under a view.
            Fill(Make("FriendsLoader", Part<LevelMapLevels>(staging).gameObject, typeof(FriendsLoader)), 1);

            // The login buttons: the main screen's and the map's fade out once signed in, the
            // settings' one signs in or out; main also opens the leaderboard and achievements.
            MainViewManager views = Part<MainViewManager>(staging);
            MainScreenView main = views.mainScreenView.GetComponent<MainScreenView>();
            LevelMapUI map = Part<LevelMapUI>(staging);
            // Click puts a UIButton on each login object itself. The settings button gets its
            // handler from the same SettingsView component it looks up, fetched twice.
            Click(main.buttonLogin, main, "OnFacebookLoginEvent");
            Click(map.buttonLogin, map, "OnLoginEvent");
            Click(views.settingsView.GetComponent<SettingsView>().buttonLogin, views.settingsView.GetComponent<SettingsView>(), "OnFacebookLoginEvent");
            // Only the main screen's and the map's login buttons get a FacebookLoginButton label.
            // The settings button is wired by Click alone.
            foreach (FacebookLoginButton login in new[] { main.buttonLogin.GetComponent<FacebookLoginButton>(), map.buttonLogin.GetComponent<FacebookLoginButton>() })
            {
                // The label is the UILabel already on the button object, so setting its text below
                // depends on that label being there.
                login.label = login.GetComponent<UILabel>();
                // Like the labels that Button creates, this text is a localization key.
                login.label.text = "lbl_facebook_login";
            }
            // Button makes a new child object with a UIButton and a UILabel that calls main's
            // method. Compare Click, which only adds a UIButton to an existing object.
            Button(main, "Leaderboard", "OnLiderBoardShow", "btn_leaderboard");
            Button(main, "Achievements", "OnAchievementsShow", "btn_achievements");
            Button(Part<FacebookController>(staging).loginCompletePopup.GetComponent<LoginCompletePopup>(), "Ok", "OnCloseEvent", "btn_ok");
            DesyncPopup desync = Part<DesyncTrigger>(staging).desyncPopup.GetComponent<DesyncPopup>();
            // The desync popup's two choices call methods on DesyncPopup named Local and Cloud.
            Button(desync, "Local", "Local", "btn_local");
            Button(desync, "Cloud", "Cloud", "btn_cloud");

            LevelCompletedView completed = views.levelCompleteView.GetComponent<LevelCompletedView>();
            // With showOnStart off, the trigger shows nothing on its own. The rewardable ad
            // appears only when WatchAd is clicked, through ShowRewardableAd.
            completed.adTrigger.showOnStart = false;
            completed.adTrigger.rewardable = true;
            Click(completed.WatchAd, completed.adTrigger, "ShowRewardableAd");
            // The label goes on the same object that Click just gave a UIButton.
            completed.WatchAd.AddComponent<UILabel>().text = "btn_watch_ad";
            Button(completed, "Share", "OnShareEvent", "btn_share");
            // Each result view asks for an interstitial whenever it opens, without popups of its own.
            Make("interstitial", views.levelCompleteView, typeof(AdvertisementTrigger));
            // Both ad triggers are named "interstitial" and are told apart only by their parent
            // view.
            Make("interstitial", views.levelFailedView, typeof(AdvertisementTrigger));

            GameController game = Part<GameController>(staging);
            SaveMePopup saveMe = game.saveMePopupPrefab.GetComponent<SaveMePopup>();
            // Each Event call overwrites the trigger's event name and replaces its whole parameter
            // list, keeping the order given.
            Event(saveMe.outOfMovesAnalit, "SAVE_ME_MOVES", AnaliticsParameters.levelIndex, AnaliticsParameters.movesMade, AnaliticsParameters.firstSaveMoves, AnaliticsParameters.saveMeUsed);
            Event(saveMe.outOfTimeAnalit, "SAVE_ME_TIME", AnaliticsParameters.levelIndex, AnaliticsParameters.levelDurationSec, AnaliticsParameters.firstSaveTime, AnaliticsParameters.saveMeUsed);
            Event(game.blockedPopupPrefab.GetComponent<BlockedPopup>().analiticsBlockedTrigger, "BLOCKED_MEGAJUMP", AnaliticsParameters.levelIndex,
                AnaliticsParameters.secToBlocked, AnaliticsParameters.firstMegaJump, AnaliticsParameters.userScore);
            Event(Part<HUD>(staging).quitLevelPrefab.GetComponent<PauseLevelPopup>().analiticsEvent, "LEVEL_RESTART", AnaliticsParameters.levelIndex,
                AnaliticsParameters.levelDurationSec, AnaliticsParameters.movesMade, AnaliticsParameters.linesBurned);
            // The energy refill popup and the shop's fillTrigger both report "ENERGY_FILL" with
            // the same two parameters, so the two reports share one event name.
            Event(Part<EnergySystem>(staging).energyRefillPopup.GetComponent<EnergyRefillPopup>().fillTrigger, "ENERGY_FILL",
                AnaliticsParameters.sessionNumber, AnaliticsParameters.highestLevelComplete);
            ShopManager shop = Part<ShopManager>(staging);
            Event(shop.outOfMovesAnalit, "BUY_MOVES", AnaliticsParameters.levelIndex, AnaliticsParameters.firstSaveMoves, AnaliticsParameters.saveMeUsed);
            Event(shop.outOfTimeAnalit, "BUY_TIME", AnaliticsParameters.levelIndex, AnaliticsParameters.firstSaveTime, AnaliticsParameters.saveMeUsed);
            Event(shop.fillTrigger, "ENERGY_FILL", AnaliticsParameters.sessionNumber, AnaliticsParameters.highestLevelComplete);
            Event(Part<SessionAnaliticsManager>(staging).sessionEnd, "SESSION_END", AnaliticsParameters.sessionNumber,
                AnaliticsParameters.sessionDurationMin, AnaliticsParameters.levelsComplete, AnaliticsParameters.energyMissing);
        });
    }

    /// <summary>
    /// Nothing is returned, so the caller keeps its own reference to the button object.
    /// </summary>
    static void Click(GameObject button, MonoBehaviour owner, string method)
    {
        button.AddComponent<UIButton>().onClick.Add(new EventDelegate(owner, method));
    }

    static void Event(AnaliticsEventTrigger trigger, string name, params AnaliticsParameters[] parameters)
    {
        trigger.eventName = name;
        // The list is a new copy of the params array, so a call with no parameters leaves an empty
        // list rather than null.
        trigger.parameters = new List<AnaliticsParameters>(parameters);
    }
}

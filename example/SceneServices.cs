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
    static partial void SetupServices()
    {
        parts["FacebookController.loginCompletePopup"] = new[] { typeof(Popup), typeof(LoginCompletePopup) };
        parts["MainScreenView.buttonLogin"] = new[] { typeof(FacebookLoginButton) };
        parts["LevelMapUI.buttonLogin"] = new[] { typeof(FacebookLoginButton) };
        parts["AdvertisementTrigger.connectionErrorPopup"] = new[] { typeof(Popup), typeof(EnergyRewardPopup) };
        parts["AdvertisementTrigger.fullEnergyPopup"] = new[] { typeof(Popup) };
        built.Add(staging =>
        {
            ProgressSyncer syncer = Part<ProgressSyncer>(staging);
            syncer.getProgressDataUrl = NetworkController.BASE_URL + "progress/get";
            syncer.setProgressDataUrl = NetworkController.BASE_URL + "progress/set";
            Part<LeaderBoardsManager>(staging).leaderboardAndroidID = "levels";
            Root(staging, "FacebookControllerSyncPopup", typeof(FacebookControllerSyncPopup));
            Fill(Make("FriendsLoader", Part<LevelMapLevels>(staging).gameObject, typeof(FriendsLoader)), 1);

            MainViewManager views = Part<MainViewManager>(staging);
            AdvertisementTrigger watchAd = views.levelCompleteView.GetComponent<LevelCompletedView>().adTrigger;
            watchAd.showOnStart = false;
            watchAd.rewardable = true;
            // Each result view asks for an interstitial whenever it opens, without popups of its own.
            Make("interstitial", views.levelCompleteView, typeof(AdvertisementTrigger));
            Make("interstitial", views.levelFailedView, typeof(AdvertisementTrigger));

            ShopManager shop = Part<ShopManager>(staging);
            Event(shop.outOfMovesAnalit, "BUY_MOVES", AnaliticsParameters.levelIndex, AnaliticsParameters.firstSaveMoves, AnaliticsParameters.saveMeUsed);
            Event(shop.outOfTimeAnalit, "BUY_TIME", AnaliticsParameters.levelIndex, AnaliticsParameters.firstSaveTime, AnaliticsParameters.saveMeUsed);
            Event(shop.fillTrigger, "ENERGY_FILL", AnaliticsParameters.sessionNumber, AnaliticsParameters.highestLevelComplete);
            Event(Part<SessionAnaliticsManager>(staging).sessionEnd, "SESSION_END", AnaliticsParameters.sessionNumber,
                AnaliticsParameters.sessionDurationMin, AnaliticsParameters.levelsComplete, AnaliticsParameters.energyMissing);
        });
    }

    static void Event(AnaliticsEventTrigger trigger, string name, params AnaliticsParameters[] parameters)
    {
        trigger.eventName = name;
        trigger.parameters = new List<AnaliticsParameters>(parameters);
    }
}

/*
 * The online services' part of the scene: the Facebook login popups and buttons, the automatic
 * login prompt, the friends on the map, the progress-sync urls and popup, the "watch ad" trigger
 * of the completed view, and the analytics events each AnaliticsEventTrigger reports.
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
        built.Add(staging =>
        {
            ProgressSyncer syncer = Part<ProgressSyncer>(staging);
            syncer.getProgressDataUrl = NetworkController.BASE_URL + "progress/get";
            syncer.setProgressDataUrl = NetworkController.BASE_URL + "progress/set";
            Root(staging, "FacebookControllerSyncPopup", typeof(FacebookControllerSyncPopup));
            //Fill(Make("FriendsLoader", Part<LevelMapLevels>(staging).gameObject, typeof(FriendsLoader)), 1);
        });
    }
}

/*
 * The screens' part of the scene: the main screen's buttons, the level map (its camera path, the
 * nodes GenerateNodes lays along it, named "Node N", and the map camera that follows the path),
 * the level map's own buttons, the level start popup's goal table and character carousel, the
 * settings toggle, the credits list with its loader, the developer view's build/FPS overlay and
 * level field, the popups' buttons, the store page the rate-us popup opens, and the main screen's
 * in-app purchase notice. Buttons carry their localization key as label text (Localization
 * returns keys) and call their method through an EventDelegate, as the scene's UIButtons do.
 */
using UnityEngine;

public static partial class MainScene
{
    // The map path's length in map units: room for the 170 nodes GenerateNodes places 50 apart.
    const float mapLength = 8500f;
    const int mapLayer = 8;

    static partial void SetupScreens()
    {
        parts["LevelStartPopup.goalPrefab"] = new[] { typeof(GoalWithoutCheckVisualize) };
        built.Add(staging =>
        {
            MainViewManager views = Part<MainViewManager>(staging);
            MainScreenView main = views.mainScreenView.GetComponent<MainScreenView>();
            Button(main, "Play", "OnPlayEvent", "btn_play");
            Button(main, "Settings", "OnSettingsEvent", "btn_settings");
            Button(main, "Info", "OnInfoViewEvent", "btn_info");
            Button(main, "RemoveAds", "OnRemoveAdsEvent", "btn_remove_ads");

            // The map lies in NGUI units, as under a UI root; its nodes draw on the map camera's layer.
            LevelMapLevels levels = Part<LevelMapLevels>(staging);
            levels.gameObject.layer = mapLayer;
            levels.transform.localScale = Vector3.one * (2f / 720);
            levels.cameraPath.points.Add(Vector3.zero);
            levels.cameraPath.points.Add(new Vector3(0f, mapLength, 0f));
            levels.nodePrefab.GetComponent<LevelMapNode>().avatarRoot.SetActive(false);
            levels.GenerateNodes();
            foreach (GameObject node in levels.GetNodes())
            {
                node.name = "Node " + node.GetComponent<LevelMapNode>().levelNumber;
            }
            // The nodes belong to the levels view (under the UI root's scale, as the map's own),
            // so they reload their state each time it opens.
            foreach (Transform parent in new[] { levels.nodesParent, levels.spotsParent })
            {
                parent.parent = views.levelsView.transform;
                parent.localScale = Vector3.one;
            }
            LevelMapCamera mapCamera = Part<LevelMapCamera>(staging);
            mapCamera.cameraPath = levels.cameraPath;
            mapCamera.scrollWheelFactor = 2f;
            Camera camera = mapCamera.cameraTransform.gameObject.AddComponent<Camera>();
            camera.cullingMask = 1 << mapLayer;
            CameraPathAnimator follow = camera.gameObject.AddComponent<CameraPathAnimator>();
            follow.cameraPath = levels.cameraPath;
            mapCamera.cameraPathAnimators = new[] { follow };
            GameObject mapUI = Make("LevelMapUI", views.levelsView, typeof(LevelMapUI));
            Fill(mapUI, 1);
            Button(mapUI.GetComponent<LevelMapUI>(), "Back", "OnBackEvent", "btn_back");
            Button(mapUI.GetComponent<LevelMapUI>(), "Settings", "OnSettingsEvent", "btn_settings");

            // The level start popup: goals in a table, the characters in a scrolled carousel, each
            // bonus label in its own row object (the popup hides a label's parent).
            LevelStartPopup start = views.levelStartPopup.GetComponent<LevelStartPopup>();
            start.childForGoals.AddComponent<UITable>();
            start.mScrollView.gameObject.AddComponent<UIPanel>().clipping = UIDrawCall.Clipping.SoftClip;
            start.characterList.transform.parent = start.mScrollView.transform;
            foreach (UILabel bonus in new[] { start.bonusTime, start.bonusMove, start.bonusMegajump })
            {
                bonus.transform.parent = Make(bonus.name + "Row", start.gameObject).transform;
            }
            Button(start, "Next", "OnClickNext", "btn_next");
            Button(start, "Previous", "OnClickPrevious", "btn_previous");
            Button(start, "Close", "OnCloseEvent", "btn_close");

            // The popups' own buttons, and the notice on in-app purchases the main screen gives once.
            Button(Part<PopupStack>(staging).confirmPopupPrefab.GetComponent<ConfirmPopup>(), "Ok", "SM_OnYes", "btn_ok");
            ExitGamePopup exit = Part<BackButtonController>(staging).exitGameObjectPopup.GetComponent<ExitGamePopup>();
            Button(exit, "Exit", "OnExitButtonClick", "btn_exit");
            Button(exit, "Continue", "OnContButtonClick", "btn_continue");
            RateUsAlertManager rateUs = Part<RateUsAlertManager>(staging);
            rateUs.storeUrl = "market://details?id=com.examplestudio.game";
            Button(rateUs.rateUsPopupPrefab.GetComponent<RateUsPopup>(), "Ok", "OnClickOkButton", "btn_rate");
            Button(rateUs.rateUsPopupPrefab.GetComponent<RateUsPopup>(), "Later", "OnClickLaterButton", "btn_later");
            Make("IAPAlertTrigger", views.mainScreenView, typeof(IAPAlertTrigger));

            SettingsView settings = views.settingsView.GetComponent<SettingsView>();
            settings.toggle.onChange.Add(new EventDelegate(settings, "OnUsePlayerHistoryChanged"));

            // The credits scroll in a clipped view; the loader reads them when the scene starts.
            AboutView about = views.aboutView.GetComponent<AboutView>();
            about.scrollView.gameObject.AddComponent<UIPanel>().clipping = UIDrawCall.Clipping.SoftClip;
            about.listDevelopers.AddComponent<UITable>().columns = 1;
            about.listDevelopers.transform.parent = about.scrollView.transform;
            Root(staging, "InfoLoader", typeof(InfoLoader)).GetComponent<InfoLoader>().infoFile = Text("Info");

            // The developer view: a view panel, the build number and FPS overlay (off at first), and
            // the level number field its load button reads.
            DeveloperController developer = views.developerView.GetComponent<DeveloperController>();
            views.developerView.AddComponent<UIPanel>();
            Make("Build", developer.buildAndFPS, typeof(UILabel), typeof(VersionShow));
            FPSShow fps = Make("FPS", developer.buildAndFPS, typeof(FPSShow)).GetComponent<FPSShow>();
            fps.label = fps.gameObject.AddComponent<UILabel>();
            developer.buildAndFPS.SetActive(false);
            UILabel levelField = Make("LevelNumber", views.developerView, typeof(UILabel)).GetComponent<UILabel>();
            Button(developer, "LoadLevel", "LoadDevLevel", "btn_load_level").onClick[0].parameters[0].value = levelField;
        });
    }

    /// <summary>
    /// A button under the owner's object that calls owner.method, labelled with its key.
    /// </summary>
    static UIButton Button(MonoBehaviour owner, string name, string method, string key)
    {
        GameObject obj = Make(name, owner.gameObject, typeof(UIButton));
        obj.AddComponent<UILabel>().text = key;
        UIButton button = obj.GetComponent<UIButton>();
        button.onClick.Add(new EventDelegate(owner, method));
        return button;
    }
}

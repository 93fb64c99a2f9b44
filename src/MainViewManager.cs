/*
 * Top-level view manager, kept as one instance across scene loads and reached through Instance by
 * views and popups. Its event methods pick one of the inspector-assigned views and route through
 * the inherited ShowView, sometimes configuring the target view's component right after. Opening a
 * level builds the whole play environment in WaitForLoadingLevel: planet sections chained in
 * order, the skybox, per-planet material copies, the ship and fog. It then shows the game view and
 * tells GameController to load the level. It also drives the level map camera and turns level
 * marker clicks into start popups.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainViewManager : BaseViewManager
{
    private static MainViewManager _instance;

    
    public GameObject mainScreenView;
    public GameObject levelsView;
    public GameObject gameView;
    public GameObject settingsView;
    public GameObject infoView;

    public GameObject levelFailedView;
    public GameObject levelCompleteView;
    public GameObject logsView;
    public GameObject shopView;
    public GameObject developerView;

    public GameObject unlockCharacterView;
    public GameObject aboutView;
    public GameObject levelStartPopup;
    public GameObject unlockShipView;
    public GameObject allLevelsCompletedView;

    public GameObject shipPrefab;

    public static MainViewManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public GameObject LevelsView
    {
        get
        {
            return levelsView;
        }
    }

    /// <summary>
    /// The object is kept across scene loads before the instance check. The first instance becomes
    /// Instance, and any later one destroys its own GameObject.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(transform.gameObject);

        if (_instance == null)
        {
            _instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        Application.targetFrameRate = 60;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // These subscriptions are removed again in OnDisable, so they exist only while the manager
        // is enabled.
        Messenger.AddListener<int>("UpdateMapFocus", LevelMapPosition);

        LevelMarker.LevelMarkerClickCallback += OnLevelMarkerClickCallback;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        Messenger.RemoveListener<int>("UpdateMapFocus", LevelMapPosition);

        LevelMarker.LevelMarkerClickCallback -= OnLevelMarkerClickCallback;
    }

    /// <summary>
    /// The base call hides currentView first, then every listed view is deactivated through the
    /// null-tolerant HideView below.
    /// </summary>
    protected override void DisableViews()
    {
        base.DisableViews();

        HideView(mainScreenView);
        HideView(levelsView);
        HideView(gameView);
        HideView(settingsView);
        HideView(infoView);
        HideView(levelFailedView);
        HideView(levelCompleteView);
        HideView(shopView);
        HideView(developerView);
        HideView(unlockCharacterView);
        HideView(unlockShipView);
        HideView(aboutView);
        HideView(allLevelsCompletedView);
    }

    public void OnMainScreenViewEvent()
    {
        ShowView(mainScreenView);
    }

    public void OnLevelsViewEvent()
    {
        // The broadcast comes before the view change, so listeners run while the previous view is
        // still current.
        Messenger.Broadcast("LevelsViewOpen");
        ShowView(levelsView);
        // Nudges the map camera slightly after the view opens.
        StartCoroutine(TweenScrollOn());
    }

    public void OnDeveloperViewEvent()
    {
        ShowView(developerView);
    }

    public void OnLevelViewWithDownloadEvent()
    {
        OnLevelsViewEvent();
    }

    public void OnAboutViewOpen()
    {
        if (aboutView == null)
        {
            return;
        }

        ShowView(aboutView);
        
    }


    /// <summary>
    /// Jumps the map camera to the node's distance along the map and marks that level as focused,
    /// with no animation.
    /// </summary>
    public void LevelMapPosition(int level)
    {
        float distance = LevelMapLevels.Instance.DistanceToNode(level);
        LevelMapLevels.Instance.SetFocusOnLevel(level);
        LevelMapCamera.Instance.MoveTo(distance);
    }

    /// <summary>
    /// Snaps to the level, then after a one-second delay scrolls toward the next level.
    /// </summary>
    public void TweenLevelMapPosition(int level)
    {
        LevelMapPosition(level);
        StartCoroutine(TweenScrollTo(level));
    }

    public void OnUnlockShipView(Ship shipInfo)
    {
        ShowView(unlockShipView);
        unlockShipView.GetComponent<ShipUnlockView>().UnlockShipView(shipInfo, null);
    }

    public void OnUnlockShipView(Ship shipInfo, ShipUnlockView.CallbackHandler onGreateClick)
    {
        ShowView(unlockShipView);
        unlockShipView.GetComponent<ShipUnlockView>().UnlockShipView(shipInfo, onGreateClick);
    }


    public void OnUnlockCharacterView(PlayerCharacter characterInfo, CharacterUnlockView.CallbackHandler onClose)
    {
        ShowView(unlockCharacterView);
        unlockCharacterView.GetComponent<CharacterUnlockView>().UnlockCharacterView(characterInfo, onClose);
    }

    /// <summary>
    /// Moves the camera by the distance between the two nodes in 30 equal steps about 0.01 s apart.
    /// Example: nodes at 100 and 160 give 30 moves of 2. Mathf.Abs makes every step positive
    /// whatever the node order.
    /// </summary>
    IEnumerator TweenScrollTo(int level)
    {
        yield return new WaitForSeconds(1);

        float destination = LevelMapLevels.Instance.DistanceToNode(level + 1);
        float from = LevelMapLevels.Instance.DistanceToNode(level);
        int amount = 30;

        for (int i = 0; i < amount; i++)
        {
            LevelMapCamera.Instance.Move( Mathf.Abs(destination - from) / amount);
            yield return new WaitForSeconds(0.01f);
        }
    }

    public void OnGameViewEvent()
    {
        ShowView(gameView);
    }

    
    /// <summary>
    /// The environment is built in a coroutine, so the game view and level load come one frame
    /// after the scene objects are created.
    /// </summary>
    public void OnGameViewEvent(LevelData levelData)
    {
        StartCoroutine(WaitForLoadingLevel(levelData));
    }

    IEnumerator WaitForLoadingLevel(LevelData levelData)
    {
        // The planet prefab is looked up in Resources under Planets by the level's planet name,
        // and its PlanetData is read at once.
        PlanetData planetData = Resources.Load<GameObject>("Planets/" + levelData.planet).GetComponent<PlanetData>();

        // // Instantiate environment
        PlanetEnvironment planetEnvironment = new GameObject("Environment_root").AddComponent<PlanetEnvironment>();
        Transform sectionParent = new GameObject("Sections").transform;
        sectionParent.transform.parent = planetEnvironment.transform;
        PlanetSectionManager planetSectionManager = sectionParent.gameObject.AddComponent<PlanetSectionManager>();
        PlanetSection previousSection = null;
        // Each section is instantiated under Sections and connected to the one before it, so the
        // chain follows the prefab order. Null entries are skipped without breaking the chain.
        foreach(GameObject sectionPrefab in planetData.sections)
        {
            if(sectionPrefab != null)
            {
                GameObject planetSectionObj = (GameObject)Instantiate(sectionPrefab);
                PlanetSection planetSection = planetSectionObj.GetComponent<PlanetSection>();
                planetSection.planetSectionManager = planetSectionManager;
                planetSection.transform.parent = sectionParent;
                if (previousSection != null)
                    PlanetSectionManager.ConnectSections(previousSection, planetSection);
                previousSection = planetSection;
            }
        }

        // // Instantiate skybox
        if(planetData.skybox != null)
        {
            GameObject skyboxObject = (GameObject)Instantiate(planetData.skybox);
            skyboxObject.transform.parent = planetEnvironment.transform;
        }

        // // Replace materials if it has LA Gradient Shader
        Dictionary<Material, Material> cachedMaterials = new Dictionary<Material, Material>();
        Renderer[] renderers = planetEnvironment.GetComponentsInChildren<Renderer>();
        foreach (Renderer renderer in renderers)
        {
            Material[] materials = new Material[renderer.sharedMaterials.Length];
            for (int i = 0; i < renderer.sharedMaterials.Length; i++)
            {
                Material material = renderer.sharedMaterials[i];

                if (material == null)
                {
                    materials[i] = null;
                    continue;
                }

                if (cachedMaterials.ContainsKey(material))
                {
                    materials[i] = cachedMaterials[material];
                    continue;
                }

                // Gradient materials are copied, never edited in place. The copy's gradient
                // texture is swapped for the planet texture with the same name, compared
                // case-insensitively; if no name matches, the copy keeps its original texture.
                if (material.shader.name == "ValdeDor/Gradient2" &&
                   material.HasProperty("_GradientTex"))
                {
                    material = new Material(material);
                    string gradientTextureName = material.GetTexture("_GradientTex").name;
                    foreach(Texture2D gradientTexture in planetData.gradients)
                    {
                        if(gradientTexture.name.ToLower() == gradientTextureName.ToLower())
                        {
                            material.SetTexture("_GradientTex", gradientTexture);
                            break;
                        }
                    }
                }

                // The offset is normalised by texture width: a gradientOffset of 64 on a
                // 256-pixel-wide texture gives 0.25. A material that was not copied above gets
                // this value set on the shared material itself.
                if (material.HasProperty("_GradientOffset"))
                {
                    float gradientOffset = (float)planetData.gradientOffset / (float)material.GetTexture("_GradientTex").width;
                    material.SetFloat("_GradientOffset", gradientOffset);
                }

                // The key is the original shared material, which is what later renderers look up.
                cachedMaterials[renderer.sharedMaterials[i]] = material;
                materials[i] = material;
            }
            renderer.sharedMaterials = materials;
        }

        // // Instantiate ship
        GameObject shipObject = (GameObject)Instantiate(shipPrefab);
        shipObject.transform.parent = planetEnvironment.transform;

        // Setup components
        planetEnvironment.sectionManager = planetSectionManager;
        planetEnvironment.shipObject = shipObject;
        planetEnvironment.shipRootAnimator = shipObject.GetComponent<Animator>();
        planetEnvironment.shipAnimator = shipObject.GetComponent<Animator>();
        // Pos_root must exist under the ship, because its lookup is dereferenced immediately.
        planetEnvironment.shipRoot = shipObject.transform.FindChild("Pos_root").gameObject;
        planetEnvironment.cameraPlanet = shipObject.GetComponentInChildren<Camera>().transform;
        planetEnvironment.rootMarker = planetEnvironment.shipRoot.transform.FindChild("RootMarker");
        planetEnvironment.rootCamera = shipObject.transform.FindChild("Camera_Planet");
        planetEnvironment.ship = shipObject.GetComponent<ShipRoot>();
        // Planets whose first section prefab name contains Ice turn on the ship's rain object.
        if(planetData != null && planetData.sections.Length > 0 && planetData.sections[0].name.Contains("Ice"))
        {
            planetEnvironment.ship.rain.SetActive(true);
        }

        planetSectionManager.camera = shipObject.GetComponentInChildren<Camera>();

        // The skybox camera follows the ship's camera; this needs a SkyboxCamera somewhere under
        // the environment.
        planetEnvironment.GetComponentInChildren<SkyboxCamera>().MainCamera = shipObject.GetComponentInChildren<Camera>();

        planetEnvironment.SetShipAtStart();

        // // Setup env
        RenderSettings.fog = planetData.fogEnabled;
        RenderSettings.fogMode = FogMode.Linear;
        RenderSettings.fogColor = planetData.fogColor;
        RenderSettings.fogStartDistance = planetData.fogStart;
        RenderSettings.fogEndDistance = planetData.fogEnd;

        // One frame passes before the game view is shown and the level is loaded.
        yield return null;

        ShowView(gameView);
        GameController.Instance.LoadLevel(levelData.id);
    }

    public void OnSettingsViewEvent()
    {
        ShowView(settingsView);
    }

    public void OnInfoViewEvent()
    {
        ShowView(infoView);
        infoView.GetComponent<InfoView>().allowShopView = true;
    }

    /// <summary>
    /// Closes the top popup and shows info over the game view without hiding it. Shop access from
    /// info is switched off on this path.
    /// </summary>
    public void OnInfoViewEventFromGame()
    {
        Debug.Log("On call info view from Game View");

        PopupStack.Instance.ClosePopup();

        ShowView(infoView, true, false);
        infoView.GetComponent<InfoView>().allowShopView = false;
    }

    public void OnLogsViewEvent()
    {
        ShowView(logsView);
    }

    public void OnShopViewEvent()
    {
        ShowView(shopView);
        shopView.GetComponent<ShopView>().OnCharacterTabOpen();
    }

    public void OnShopWithShipViewEvent()
    {
        ShowView(shopView);
        shopView.GetComponent<ShopView>().OnShipTabOpen();
    }

    /// <summary>
    /// Moves the camera by delta in 10 per-frame steps; with the default 0.01 each step is 0.001.
    /// </summary>
    IEnumerator TweenScrollOn(float delta = 0.01f)
    {
        int amount = 10;
        
        for (int i = 0; i < amount; i++)
        {
            LevelMapCamera.Instance.Move(delta / amount);
            yield return null;
        }
    }

    /// <summary>
    /// Works as a toggle: it opens the shop on its ship tab, or returns to previousView when the
    /// shop is already showing.
    /// </summary>
    public void OnShipViewEvent()
    {
        if (currentView != shopView)
        {
            ShowView(shopView);
            shopView.GetComponent<ShopView>().OnShipTabOpen();
        }
        else
        {
            ShowView(previousView);
        }
    }

    /// <summary>
    /// Destroys the planet environment before showing the result; here PlanetEnvironment.Instance
    /// is dereferenced without a check.
    /// </summary>
    public void OnLevelFailedViewEvent(LevelData levelData, LevelData levelAchivments)
    {
        Destroy(PlanetEnvironment.Instance.gameObject);
        levelFailedView.GetComponent<LevelFailedView>().Initialize(levelData, levelAchivments);
        ShowView(levelFailedView);
    }

    public void OnLevelCompletedViewEvent(LevelData levelData, LevelData levelAchivments)
    {
        if (PlanetEnvironment.Instance != null)
        {
            Destroy(PlanetEnvironment.Instance.gameObject);
        }
        levelCompleteView.GetComponent<LevelCompletedView>().Initialize(levelData, levelAchivments);
        ShowView(levelCompleteView);
    }

    public void OnAllLevelsCompletedViewEvent()
    {
        ShowView(allLevelsCompletedView);
    }

    /// <summary>
    /// Each click instantiates a fresh LevelStartPopup under this manager and hands it to
    /// PopupStack.
    /// </summary>
    private void OnLevelMarkerClickCallback(LevelMarker levelMarker)
    {
        LevelData levelData = LevelManager.Instance.GetLevel(levelMarker.levelId);

        Debug.Log("========---------" + levelData.planet);

        GameObject popupObject = NGUITools.AddChild(this.gameObject, levelStartPopup);
        popupObject.GetComponent<LevelStartPopup>().InitializePopup(levelData);
        PopupStack.Instance.OpenPopup(popupObject, null);
    }

    /// <summary>
    /// Goes back along the current view's prev link. Returning to the levels view goes through
    /// OnLevelsViewEvent, so its broadcast and camera nudge repeat. A null prev reaches ShowView,
    /// which ignores it.
    /// </summary>
    public void OnPreviousViewButton()
    {
        BaseView baseView = currentView.GetComponent<BaseView>();

        if (baseView != null)
        {
            if (baseView.prev == levelsView)
            {
                OnLevelsViewEvent();
            }
            else
            {
                ShowView(baseView.prev);
            }
        }
    }

    public void OnLiderBoardShow()
    {
        LeaderBoardsManager.Instance.OnShowLeaderBoard();
    }

    public void OnAchievementsShow()
    {
        Social.ShowAchievementsUI();
    }

    public GameObject GetCurrentView()
    {
        return currentView;
    }

    public GameObject GetPreviuosView()
    {
        return previousView;
    }

    /// <summary>
    /// Hides the base HideView to skip null objects, so views that are not assigned leave
    /// currentView unchanged. Calls made inside BaseViewManager, such as its DisableViews, still
    /// bind to the base version.
    /// </summary>
    public new void HideView(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        base.HideView(go);
    }
}

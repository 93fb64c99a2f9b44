/*
 * What the scene file and the prefabs would hold: the scene "Main" with every manager as a root
 * object, the UI root with the views and popups, and the Resources the game loads by path. The
 * tables below name the component each object carries where a field's name doesn't say it;
 * everything else is filled by Blank. Objects are built outside the scene (as assets) and enter it
 * whole, so each Awake sees its fields set, as in Unity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class MainScene
{
    public static string resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

    // Root objects, in the order they wake.
    static readonly Type[] managers =
    {
        typeof(DontDestroyableObject), typeof(Logger), typeof(GameSettings), typeof(NetworkController),
        typeof(BundleManager), typeof(LevelManager), typeof(LevelStateManager), typeof(PlayersController),
        typeof(ShipsController), typeof(AdditionalController), typeof(EnergySystem), typeof(ShopManager),
        typeof(AnaliticsManager), typeof(SessionAnaliticsManager), typeof(FacebookController),
        typeof(ProgressSyncer), typeof(DesyncTrigger), typeof(LeaderBoardsManager), typeof(AchievementsManager),
        typeof(UnityAdsController), typeof(ChartboostManager), typeof(TapjoyPluginController),
        typeof(MobileAppTracking), typeof(MusicController), typeof(RateUsAlertManager),
        typeof(LocalNotificationsManager), typeof(ObjectManager), typeof(LevelMapCamera), typeof(LevelMapLevels),
        typeof(BackButtonController),
    };

    // Components of an object, by "Class.field" or by field name, where the name alone doesn't say.
    static readonly Dictionary<string, Type[]> parts = new Dictionary<string, Type[]>
    {
        { "AnaliticsManager", new[] { typeof(GameAnalyticsManager) } },
        { "MainViewManager", new[] { typeof(UIPanel) } },
        { "levelCompleteView", new[] { typeof(LevelCompletedView) } },
        { "unlockCharacterView", new[] { typeof(CharacterUnlockView) } },
        { "unlockShipView", new[] { typeof(ShipUnlockView) } },
        { "logsView", new[] { typeof(LogView) } },
        { "developerView", new[] { typeof(DeveloperController) } },
        { "gameView", new[] { typeof(GameView) } },
        { "characterItem", new[] { typeof(CharacterItemShow) } },
        { "shipItem", new[] { typeof(ShipItemShow) } },
        { "prefabDeveloper", new[] { typeof(CreditItem) } },
        { "nodePrefab", new[] { typeof(LevelMapNode) } },
        { "startGoalPopup", new[] { typeof(StartGoalsPopup) } },
        { "exitGameObjectPopup", new[] { typeof(ExitGamePopup) } },
        { "completedPopupPrefab", new[] { typeof(LevelCompletePopup) } },
        { "playerPrefab", new[] { typeof(Player) } },
        { "shipPrefab", new[] { typeof(ShipRoot), typeof(Animator) } },
        { "buttonLogin", new[] { typeof(UILabel) } },
        { "buttonYesText", new[] { typeof(UILabel) } },
        { "buttonCancelText", new[] { typeof(UILabel) } },
    };

    // Fields that hold prefabs (assets the code instantiates), not objects of the scene.
    static readonly HashSet<string> prefabs = new HashSet<string>
    {
        "blockedPopupPrefab", "blockerPopupPrefab", "characterItem", "confirmPopupPrefab", "connectionErrorPopup",
        "desyncPopup", "endLevelPopup", "energyRefillPopup", "energyRewardPopup", "exitGameObjectPopup",
        "fullEnergyPopup", "goalPrefab", "hintPopup", "levelStartPopup", "loginCompletePopup", "nodePrefab",
        "playerSelectPopup", "pointItem", "prefabDeveloper", "quitLevelPrefab", "rateUsPopupPrefab",
        "saveMePopupPrefab", "shipItem", "spotPrefab", "startGoalPopup", "tilePrefab", "tutorialPopupPrefab",
        "additionalItem", "shipPrefab", "playerPrefab", "completedPopupPrefab", "skybox",
    };

    // Work on the built scene before it wakes (each part's file adds its own), given the staging root.
    static readonly List<Action<GameObject>> built = new List<Action<GameObject>>();

    static Dictionary<string, Type> gameTypes;

    // Each part of the game adds its own objects, resources and tables in its own file.
    static partial void SetupData();
    static partial void SetupScreens();
    static partial void SetupPlay();
    static partial void SetupEconomy();
    static partial void SetupShop();
    static partial void SetupServices();

    public static void Register()
    {
        gameTypes = typeof(GameController).Assembly.GetTypes()
            .Where(t => typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract)
            .GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());
        EngineHost.RegisterScene("Main", Build);
        built.Clear();
        SetupData();
        SetupScreens();
        SetupPlay();
        SetupEconomy();
        SetupShop();
        SetupServices();
        EngineHost.RegisterResource("DataKeeper", () =>
        {
            GameObject prefab = EngineHost.CreatePrefab("DataKeeper");
            prefab.AddComponent<DataKeeper>().levels = ReadJson(Text("DataKeeper").text)
                .Cast<Hashtable>().Select(json => { LevelData level = new LevelData(); level.FromJson(json); return level; }).ToList();
            return prefab;
        });
    }

    static ArrayList ReadJson(string text)
    {
        return text.arrayListFromJson();
    }

    static void Build()
    {
        GameObject staging = EngineHost.CreatePrefab("staging");
        Root(staging, "PopupStack", typeof(PopupStack), typeof(UIPanel));
        foreach (Type type in managers)
        {
            Root(staging, type.Name, type);
        }
        MainViewManager views = Root(Make("UI Root", staging, typeof(UIRoot), typeof(UICamera)), "MainViewManager", typeof(MainViewManager)).GetComponent<MainViewManager>();
        Part<ShopManager>(staging).config = Text("ShopConfig");
        views.defaultView = views.mainScreenView;
        foreach (Transform view in views.transform)
        {
            view.gameObject.SetActive(view.gameObject == views.defaultView);
        }
        foreach (InfoLoader loader in staging.GetComponentsInChildren<InfoLoader>(true))
        {
            loader.infoFile = Text("Info");
        }
        foreach (Action<GameObject> action in built)
        {
            action(staging);
        }
        foreach (Transform root in staging.transform.Cast<Transform>().ToList())
        {
            root.parent = null;
        }
    }

    /// <summary>
    /// An object with its components under parent, its empty fields filled.
    /// </summary>
    static GameObject Root(GameObject parent, string name, params Type[] components)
    {
        GameObject obj = Make(name, parent, components);
        Fill(obj, 3);
        return obj;
    }

    /// <summary>
    /// A data file of src/Resources as the TextAsset a scene field would hold.
    /// </summary>
    public static TextAsset Text(string name)
    {
        return new TextAsset(File.ReadAllText(Path.Combine(resourcesPath, name + ".json")));
    }

    /// <summary>
    /// The first component of that type in the staged scene, for the parts' finishing touches.
    /// </summary>
    static T Part<T>(GameObject staging) where T : Component
    {
        return staging.GetComponentsInChildren<T>(true).FirstOrDefault();
    }

    static GameObject Make(string name, GameObject parent, params Type[] components)
    {
        GameObject obj = new GameObject(name);
        obj.transform.parent = parent.transform;
        Type[] more;
        foreach (Type type in components.Concat(parts.TryGetValue(name, out more) ? more : new Type[0]).Distinct())
        {
            obj.AddComponent(type);
        }
        return obj;
    }

    static void Fill(GameObject root, int depth)
    {
        Blank.Fill(root, depth, (owner, field) =>
        {
            Type[] types;
            if (!parts.TryGetValue(owner.GetType().Name + "." + field, out types) && !parts.TryGetValue(field, out types))
            {
                Type type;
                string name = field.EndsWith("Prefab") ? field.Substring(0, field.Length - 6) : field;
                types = gameTypes.TryGetValue(char.ToUpper(name[0]) + name.Substring(1), out type) ? new[] { type } : null;
            }
            if (types == null)
            {
                return null;
            }
            GameObject parent = prefabs.Contains(field) ? EngineHost.CreatePrefab("prefabs") : owner.gameObject;
            GameObject obj = Make(field, parent, types);
            if (typeof(BaseView).IsAssignableFrom(types[0]) || typeof(Popup).IsAssignableFrom(types[0]))
            {
                obj.AddComponent<UIPanel>();
            }
            Fill(obj, depth - 1);
            return obj;
        });
    }
}

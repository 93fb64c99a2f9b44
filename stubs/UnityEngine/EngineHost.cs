// Stand-in for the Unity player loop, scene list and the engine-side static services (Time, Input,
// Screen, Application, Resources, Debug). EngineHost is the small public hook the host program uses:
// step frames on simulated time, register scenes and resources, pause, quit, press a key, reset.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static float frameTime = 1f / 30f;
        public static bool quitRequested;
        // What Application.internetReachability answers; the host may set it to play a device offline.
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // Every URL given to Application.OpenURL, in order.
        public static readonly List<string> openedURLs = new List<string>();

        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static readonly List<Animator> animators = new List<Animator>();
        internal static readonly List<Animation> animations = new List<Animation>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Func<Object>> resources = new Dictionary<string, Func<Object>>();
        internal static readonly List<KeyValuePair<string, AsyncOperation>> pendingLoads = new List<KeyValuePair<string, AsyncOperation>>();
        internal static readonly HashSet<KeyCode> keysPending = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();
        internal static bool inFrame;

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }
        public static void RegisterResource(string path, Func<Object> load) { resources[path] = load; }

        // A GameObject outside the scene, as a prefab asset is: its components get no messages
        // until it is instantiated. Children made with CreatePrefab and parented to it stay assets.
        public static GameObject CreatePrefab(string name) => new GameObject(name, true);

        // The key counts as pressed (Input.GetKeyDown) during the next frame.
        public static void PressKey(KeyCode key) { keysPending.Add(key); }

        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / frameTime));
            for (int i = 0; i < frames && !quitRequested; i++) Step();
        }

        public static void Step()
        {
            keysDown.Clear(); keysDown.UnionWith(keysPending); keysPending.Clear();
            Time.frameCount++;
            Time.unscaledDeltaTime = frameTime;
            Time.deltaTime = frameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += frameTime;
            // This advances by frameTime like the other clocks. Unity's realtimeSinceStartup
            // follows the wall clock instead, though here too it ignores timeScale.
            Time.realtimeSinceStartup += frameTime;
            Time.timeSinceLevelLoad += Time.deltaTime;
            inFrame = true;
            try
            {
                Scene.RunStarts();
                foreach (MonoBehaviour b in Scene.behaviours.ToArray())
                    if (b.started && b.onEnabled && !b.destroyed) Messages.Send(b, "Update", null, false);
                RunCoroutines(false);
                foreach (Invocation i in invokes.ToArray())
                {
                    if (!invokes.Contains(i) || Time.time < i.at) continue;
                    if (!i.owner) { invokes.Remove(i); continue; }
                    if (i.rate > 0) i.at += i.rate; else invokes.Remove(i);
                    if (!Messages.Send(i.owner, i.method, null, false))
                        Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                }
                foreach (Animator a in animators.ToArray()) a.Tick();
                foreach (Animation a in animations.ToArray()) a.Tick();
                foreach (MonoBehaviour b in Scene.behaviours.ToArray())
                    if (b.started && b.onEnabled && !b.destroyed) Messages.Send(b, "LateUpdate", null, false);
                RunCoroutines(true);
                foreach (var d in destroyQueue.ToArray())
                    if (Time.time >= d.Value) { destroyQueue.Remove(d); Scene.Kill(d.Key); }
                Scene.behaviours.RemoveAll(b => b.destroyed);
            }
            finally { inFrame = false; }
            foreach (var load in pendingLoads.ToArray()) Scene.Load(load.Key, load.Value);
            pendingLoads.Clear();
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (!c.owner) { c.done = true; continue; }
                if (c.Ready(endOfFrame)) c.Run();
            }
            coroutines.RemoveAll(c => c.done);
        }

        public static void Pause(bool paused) => Scene.SendAll("OnApplicationPause", paused);

        public static void Quit()
        {
            Scene.SendAll("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        public static void Reset()
        {
            foreach (GameObject g in Scene.objects.ToArray())
                if (g.tr.parentTr == null) Scene.Kill(g);
            Scene.objects.Clear(); Scene.behaviours.Clear();
            coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); animators.Clear(); animations.Clear();
            scenes.Clear(); resources.Clear(); pendingLoads.Clear();
            keysPending.Clear(); keysDown.Clear(); openedURLs.Clear();
            quitRequested = false;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Time.Reset();
            Application.loadedLevelName = "";
            Application.ClearLogHandlers();
            Caching.versions.Clear();
            Social.Active = new SocialPlatforms.LocalPlatform();
            PlayerPrefs.Unload();
        }
    }

    // The scene: live objects in creation order and the life-cycle rules.
    static class Scene
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour b) behaviours.Add(b);
        }

        // Brings an asset tree (a new object or a fresh copy) into the scene and wakes it.
        internal static void Enter(GameObject g)
        {
            Walk(g, o =>
            {
                o.asset = false;
                objects.Add(o);
                foreach (Component c in o.comps) Register(c);
            });
            Sync(g);
        }

        internal static void Leave(GameObject g)
        {
            Walk(g, o =>
            {
                foreach (Component c in o.comps) if (c.onEnabled) { c.onEnabled = false; Disable(c, true); }
                o.asset = true;
                objects.Remove(o);
                foreach (Component c in o.comps) if (c is MonoBehaviour b) behaviours.Remove(b);
            });
        }

        static void Walk(GameObject g, Action<GameObject> f)
        {
            f(g);
            foreach (Transform t in g.tr.children.ToArray()) Walk(t.go, f);
        }

        // Gives every component in the tree the state its active flags call for, parents first.
        internal static void Sync(GameObject g)
        {
            if (g.destroyed || g.asset) return;
            foreach (Component c in g.comps.ToArray()) SyncComponent(c);
            foreach (Transform t in g.tr.children.ToArray()) Sync(t.go);
        }

        internal static void SyncComponent(Component c)
        {
            if (c.destroyed || c.go.asset) return;
            bool active = c.go.activeInHierarchy;
            if (active && !c.awoken)
            {
                c.awoken = true;
                if (c is MonoBehaviour) Messages.Send(c, "Awake", null, false);
            }
            if (c.destroyed) return;
            active = c.go.activeInHierarchy;
            if (active && c.Enabled && !c.onEnabled)
            {
                c.onEnabled = true;
                c.EngineEnable();
                if (c is MonoBehaviour) Messages.Send(c, "OnEnable", null, false);
            }
            else if ((!active || !c.Enabled) && c.onEnabled)
            {
                c.onEnabled = false;
                Disable(c, !active);
            }
        }

        static void Disable(Component c, bool deactivated)
        {
            c.EngineDisable();
            if (!(c is MonoBehaviour b)) return;
            if (deactivated) b.StopAllCoroutines();
            Messages.Send(c, "OnDisable", null, false);
        }

        internal static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour b in behaviours.ToArray())
                    if (!b.started && b.onEnabled && !b.destroyed)
                    {
                        b.started = any = true;
                        Messages.Send(b, "Start", null, false);
                    }
                if (!any) break;
            }
        }

        // Destroys at once: OnDisable for enabled components, OnDestroy for woken ones, children too.
        internal static void Kill(Object obj)
        {
            if (!obj) return;
            if (obj is Component c)
            {
                // Destroying a Transform destroys its whole GameObject here. Unity refuses to
                // destroy a Transform and logs an error instead.
                if (c is Transform) { Kill(c.go); return; }
                KillComponent(c);
                c.go.comps.Remove(c);
                return;
            }
            if (!(obj is GameObject g)) { obj.destroyed = true; return; }
            if (g.tr.parentTr != null) g.tr.parentTr.children.Remove(g.tr);
            KillTree(g);
        }

        static void KillTree(GameObject g)
        {
            foreach (Component c in g.comps.ToArray()) KillComponent(c);
            foreach (Transform t in g.tr.children.ToArray()) KillTree(t.go);
            g.destroyed = true;
            objects.Remove(g);
        }

        static void KillComponent(Component c)
        {
            if (c.destroyed) return;
            if (c.onEnabled) { c.onEnabled = false; Disable(c, true); }
            if (c.awoken && c is MonoBehaviour) Messages.Send(c, "OnDestroy", null, false);
            c.destroyed = true;
            EngineHost.invokes.RemoveAll(i => i.owner == (object)c);
        }

        internal static IEnumerable<Object> Find(Type type)
        {
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed && g.activeInHierarchy)
                {
                    if (type.IsInstanceOfType(g)) yield return g;
                    foreach (Component c in g.GetComponents(type)) yield return c;
                }
        }

        internal static void SendAll(string message, object arg)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (!b.destroyed && b.awoken && b.go.activeInHierarchy) Messages.Send(b, message, arg, arg != null);
        }

        internal static void Load(string name, AsyncOperation op)
        {
            if (!EngineHost.scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            if (!op.additive)
            {
                foreach (GameObject g in objects.ToArray())
                    if (g.tr.parentTr == null && !g.dontDestroy) Kill(g);
                Application.loadedLevelName = name;
                Time.timeSinceLevelLoad = 0;
            }
            build();
            op.isDone = true;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1;
        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = timeSinceLevelLoad = 0;
            frameCount = 0; timeScale = 1;
        }
    }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325 }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => EngineHost.keysDown.Contains(key);
        /// <summary>
        /// These are fixed values, giving no touches and the mouse at the origin, where Unity reads
        /// the device.
        /// </summary>
        public static int touchCount => 0;
        public static Vector3 mousePosition => Vector3.zero;
    }

    public static class Screen
    {
        /// <summary>
        /// This is a fixed 720 by 1280 portrait screen, which Camera's screen mapping uses. Unity
        /// reports the device's real size.
        /// </summary>
        public static int width => 720;
        public static int height => 1280;
    }

    public sealed class AsyncOperation : YieldInstruction
    {
        internal bool additive;
        public bool isDone { get; internal set; }
        /// <summary>
        /// This is only ever 0 or 1, since a load finishes in one step. Unity's progress rises
        /// through the values in between.
        /// </summary>
        public float progress => isDone ? 1 : 0;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void ClearLogHandlers() => logMessageReceived = null;
        internal static void RaiseLog(string message, string stack, LogType type) => logMessageReceived?.Invoke(message, stack, type);

        /// <summary>
        /// This is always Android, whatever machine runs the program.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        /// <summary>
        /// The value is only stored, and frames advance by EngineHost.frameTime whatever it is set
        /// to. Unity paces its frames by it.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability => EngineHost.internetReachability;
        /// <summary>
        /// This is GAME_DATA_DIR when that is set and not empty, otherwise a .playerprefs folder
        /// under the working directory. Unity gives a per-app folder on the device.
        /// </summary>
        public static string persistentDataPath =>
            Environment.GetEnvironmentVariable("GAME_DATA_DIR") is string d && d != "" ? d : Path.Combine(Directory.GetCurrentDirectory(), ".playerprefs");

        public static string loadedLevelName { get; internal set; } = "";
        public static bool isLoadingLevel => EngineHost.pendingLoads.Count > 0;

        public static void LoadLevel(string name) => Queue(name, false);
        public static AsyncOperation LoadLevelAsync(string name) => Queue(name, false);
        public static AsyncOperation LoadLevelAdditiveAsync(string name) => Queue(name, true);

        // Inside a frame the load happens at its end; from the host it happens at once.
        static AsyncOperation Queue(string name, bool additive)
        {
            var op = new AsyncOperation { additive = additive };
            if (EngineHost.inFrame) EngineHost.pendingLoads.Add(new KeyValuePair<string, AsyncOperation>(name, op));
            else Scene.Load(name, op);
            return op;
        }

        /// <summary>
        /// This only stops EngineHost.Run from stepping more frames. OnApplicationQuit and the
        /// PlayerPrefs save come when the host calls EngineHost.Quit, while Unity sends them on
        /// quitting.
        /// </summary>
        public static void Quit() { EngineHost.quitRequested = true; }
        /// <summary>
        /// This opens nothing, while Unity hands the URL to the system.
        /// </summary>
        public static void OpenURL(string url) { EngineHost.openedURLs.Add(url); }
    }

    public static class Resources
    {
        /// <summary>
        /// The registered loader runs on every call, so repeated loads give the same object only if
        /// the loader returns it. Unity returns the single loaded asset.
        /// </summary>
        public static Object Load(string path) =>
            EngineHost.resources.TryGetValue(path, out var load) ? load() : null;
        public static Object Load(string path, Type type)
        {
            Object o = Load(path);
            return o != null && type.IsInstanceOfType(o) ? o : null;
        }
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
    }

    public static class Debug
    {
        public static void Log(object message) => Write(message, LogType.Log);
        /// <summary>
        /// The context argument is dropped here, while Unity uses it to point at the object in the
        /// editor.
        /// </summary>
        public static void Log(object message, Object context) => Write(message, LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogWarning(object message, Object context) => Write(message, LogType.Warning);
        public static void LogError(object message) => Write(message, LogType.Error);
        public static void LogError(object message, Object context) => Write(message, LogType.Error);
        public static void LogException(Exception e) => Write(e, LogType.Exception);
        public static void LogException(Exception e, Object context) => Write(e, LogType.Exception);
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }

        static void Write(object message, LogType type)
        {
            string text = message is Exception e ? e.GetType().Name + ": " + e.Message : message?.ToString() ?? "Null";
            string stack = message is Exception ex ? ex.StackTrace ?? "" : "";
            Console.Error.WriteLine(type == LogType.Log ? text : type + ": " + text + (stack != "" ? "\n" + stack : ""));
            Application.RaiseLog(text, stack, type);
        }
    }
}

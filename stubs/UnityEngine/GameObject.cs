// Stand-in for Unity's GameObject and Component: active flags (activeInHierarchy through the
// parents), tag, layer, name, Find, component lookup up and down the hierarchy, AddComponent with
// the Unity life cycle, SendMessage/BroadcastMessage by reflection.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's GameObject, Component and Behaviour. A game object keeps its components in
    /// a list, with its Transform attached first, and lookups skip components flagged destroyed.
    /// Child and parent searches walk Transform links, and activity is read up the parent chain.
    /// AddComponent on a non-asset object passes the component to Scene.Register and
    /// Scene.SyncComponent. Messages reach MonoBehaviours through Messages.Send.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> comps = new List<Component>();
        [NonSerialized] internal Transform tr;
        [NonSerialized] internal bool asset, dontDestroy;
        internal bool activeSelfFlag = true;
        string goName;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { Scene.Enter(this); }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool asset)
        {
            goName = name; this.asset = asset;
            tr = (Transform)Attach(typeof(Transform));
        }

        internal override string GetName() => goName;
        internal override void SetName(string n) { goName = n; }
        public GameObject gameObject => this;
        public Transform transform => tr;
        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored as the layer here, while Unity only accepts layers 0 to 31 and logs an
        /// error for other values.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return activeSelfFlag; } internal set { activeSelfFlag = value; } }
        public bool activeInHierarchy
        {
            get { for (Transform t = tr; t != null; t = t.parentTr) if (!t.go.activeSelfFlag) return false; return true; }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            activeSelfFlag = value;
            Scene.Sync(this);
        }

        internal Component Attach(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            return c;
        }

        /// <summary>
        /// Any type is attached as given, with no checks. Unity also adds the components named by
        /// RequireComponent and refuses a second component of a type marked
        /// DisallowMultipleComponent.
        /// </summary>
        public Component AddComponent(Type type)
        {
            Component c = Attach(type);
            if (!asset)
            {
                Scene.Register(c);
                Scene.SyncComponent(c);
            }
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type) => comps.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(string type) => comps.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed);
        public Component[] GetComponents(Type type) => comps.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
        public T[] GetComponents<T>() => comps.OfType<T>().Where(c => !((Component)(object)c).destroyed).ToArray();

        internal IEnumerable<Component> Down(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (Component c in GetComponents(type)) yield return c;
            foreach (Transform child in tr.children.ToArray())
                foreach (Component c in child.go.Down(type, includeInactive)) yield return c;
        }
        public Component GetComponentInChildren(Type type) => Down(type, false).FirstOrDefault();
        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T));
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)Down(typeof(T), includeInactive).FirstOrDefault();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => Down(type, includeInactive).ToArray();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Down(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component GetComponentInParent(Type type)
        {
            for (Transform t = tr; t != null; t = t.parentTr)
                if (t.go.activeInHierarchy && t.go.GetComponent(type) is Component c) return c;
            return null;
        }
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (Transform t = tr; t != null; t = t.parentTr)
                if (includeInactive || t.go.activeInHierarchy) list.AddRange(t.go.GetComponents<T>());
            return list.ToArray();
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        // Like Unity, an inactive object receives no messages.
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool found = false;
            if (activeInHierarchy)
                foreach (Component c in comps.ToArray())
                    if (c is MonoBehaviour && !c.destroyed && Messages.Send(c, methodName, value)) found = true;
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object value) => BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
        {
            bool found = false;
            foreach (Component c in Down(typeof(MonoBehaviour), false).ToArray())
                if (!c.destroyed && Messages.Send(c, methodName, value)) found = true;
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        // Among live active objects; a name with '/' is a path from a root.
        public static GameObject Find(string name)
        {
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            foreach (GameObject g in Scene.objects.ToArray())
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                if (slash < 0) { if (g.goName == name) return g; continue; }
                if (g.tr.parentTr != null || g.goName != path.Substring(0, slash)) continue;
                Transform t = g.tr.Find(path.Substring(slash + 1));
                if (t != null && t.go.activeInHierarchy) return t.go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        [NonSerialized] internal bool awoken, onEnabled, started;

        internal override string GetName() => go.name;
        internal override void SetName(string n) { go.name = n; }
        internal virtual bool Enabled => true;
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }

        public GameObject gameObject => go;
        public Transform transform => go.tr;
        public string tag { get { return go.tag; } set { go.tag = value; } }
        // Unity 4's shortcut to the object's Renderer.
        public Renderer renderer => go.GetComponent<Renderer>();

        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(string type) => go.GetComponent(type);
        public Component[] GetComponents(Type type) => go.GetComponents(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public Component GetComponentInChildren(Type type) => go.GetComponentInChildren(type);
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => go.GetComponentsInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public Component GetComponentInParent(Type type) => go.GetComponentInParent(type);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => go.GetComponentsInParent<T>(includeInactive);

        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);
        public void BroadcastMessage(string methodName) => go.BroadcastMessage(methodName);
        public void BroadcastMessage(string methodName, object value) => go.BroadcastMessage(methodName, value);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => go.BroadcastMessage(methodName, options);
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options) => go.BroadcastMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;
        internal override bool Enabled => enabledFlag;
        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (go != null && !go.asset) Scene.SyncComponent(this);
            }
        }
    }
}

// Stand-in for Unity's Object: name, instance id, Unity's null semantics (a destroyed object
// compares equal to null and is false as a bool), Instantiate (deep copy of serialized fields with
// references inside the copy remapped), Destroy at end of frame, DestroyImmediate,
// DontDestroyOnLoad, FindObjectOfType(s); plus the serialization attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        [NonSerialized] internal int id = ++nextId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objName = "";

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() => objName;
        internal virtual void SetName(string n) { objName = n; }
        public int GetInstanceID() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override int GetHashCode() => id;
        public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;

        static bool IsNull(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static Object Instantiate(Object original) => Cloner.Clone(original, null, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, position, rotation, null);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, null, null, parent);
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null, null);

        public static void Destroy(Object obj) => Destroy(obj, 0);
        public static void Destroy(Object obj, float t)
        {
            if (obj) EngineHost.destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }
        public static void DestroyImmediate(Object obj) => Scene.Kill(obj);
        /// <summary>
        /// allowDestroyingAssets is ignored here, so this acts exactly like the one-argument
        /// overload; Unity refuses to destroy an asset unless this flag is true and logs an error
        /// instead.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Scene.Kill(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.go;
            if (g != null) g.transform.root.go.dontDestroy = true;
        }

        public static Object FindObjectOfType(Type type) => Scene.Find(type).FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object[] FindObjectsOfType(Type type) => Scene.Find(type).ToArray();
        public static T[] FindObjectsOfType<T>() where T : Object => Scene.Find(typeof(T)).Cast<T>().ToArray();

        internal Object CloneAsset() { Object o = (Object)MemberwiseClone(); o.id = ++nextId; return o; }
    }


    // Instantiate: copies a GameObject tree (inactive, outside the scene), copies every component's
    // serialized fields with references into the tree remapped, then brings the copy into the scene.
    static class Cloner
    {
        internal static Object Clone(Object original, Vector3? pos, Quaternion? rot, Transform parent)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.go;
            // For a non-GameObject, non-Component object, this stub makes a shallow memberwise
            // copy that keeps the original name and shares any lists and nested objects with it;
            // Unity copies the serialized data and appends "(Clone)" to the name.
            if (src == null) return original.CloneAsset();
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(src, map);
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            copy.name = src.name + "(Clone)";
            if (parent != null) copy.tr.SetParent(parent, false);
            else
            {
                copy.tr.localPosition = pos ?? src.tr.position;
                copy.tr.localRotation = rot ?? src.tr.rotation;
                Scene.Enter(copy);
            }
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject g = new GameObject(src.name, true);
            g.tag = src.tag; g.layer = src.layer; g.activeSelf = src.activeSelf;
            map[src] = g; map[src.tr] = g.tr;
            g.tr.localPosition = src.tr.localPosition; g.tr.localRotation = src.tr.localRotation; g.tr.localScale = src.tr.localScale;
            foreach (Component c in src.comps)
                if (!(c is Transform)) map[c] = g.Attach(c.GetType());
            foreach (Transform child in src.tr.children)
            {
                GameObject cg = CopyTree(child.go, map);
                cg.tr.parentTr = g.tr; g.tr.children.Add(cg.tr);
            }
            return g;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // Unity's rule: public or [SerializeField], not static/readonly/[NonSerialized], of a
        // serializable type. Engine classes copy all their state except [NonSerialized] fields.
        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool engine = t.Assembly == typeof(Object).Assembly;
                    if ((f.IsInitOnly && !engine) || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (engine || ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType)))
                        list.Add(f);
                }
            return fieldCache[type] = list.ToArray();
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType) return t.Assembly == typeof(Object).Assembly || t.IsDefined(typeof(SerializableAttribute), false);
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && t.Namespace?.StartsWith("System") != true;
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                    return na;
                case IList l when v.GetType().IsGenericType:
                    IList nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object e in l) nl.Add(CopyValue(e, map, depth));
                    return nl;
                case IDictionary d:
                    IDictionary nd = (IDictionary)Activator.CreateInstance(v.GetType());
                    foreach (DictionaryEntry e in d) nd[e.Key] = CopyValue(e.Value, map, depth);
                    return nd;
            }
            Type t = v.GetType();
            // Past this nesting depth a plain serializable object is returned as is, so the copy
            // shares that instance with the original; Unity gives the copy its own instances of
            // serialized plain classes.
            if (t.IsPrimitive || t.IsEnum || t.IsValueType || depth >= 7 || !Serializable(t)) return v;
            object n = Activator.CreateInstance(t, true);
            CopyFields(v, n, map, depth + 1);
            return n;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// The constructor drops min and max; Unity's RangeAttribute keeps them in public min and max
    /// fields, which this stub does not have.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}

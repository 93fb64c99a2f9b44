// Stand-in for Unity's art, audio and camera types: textures, sprites, materials, shaders,
// renderers, particle systems, audio sources and clips, cameras, 2D colliders, text assets, fog
// settings and gizmos. They keep the values they are given and show or sound nothing; Play and
// Stop only record state.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; } = 1;
        public int height { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object { }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            // Any name gives a shader, made on first request and reused after that. Unity returns
            // null for a shader it cannot find.
            if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader; renderQueue = source.renderQueue; mainTextureOffset = source.mainTextureOffset;
            foreach (var p in source.props) props[p.Key] = p.Value;
        }
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Vector2 mainTextureOffset { get; set; }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public void SetFloat(string name, float value) => props[name] = value;
        public float GetFloat(string name) => props.TryGetValue(name, out var v) && v is float f ? f : 0;
        public void SetInt(string name, int value) => props[name] = (float)value;
        public void SetVector(string name, Vector4 value) => props[name] = value;
        public void SetTexture(string name, Texture value) => props[name] = value;
        public Texture GetTexture(string name) => props.TryGetValue(name, out var v) ? v as Texture : null;
        // A blank shader declares nothing: a property exists once it has been set.
        public bool HasProperty(string name) => props.ContainsKey(name);
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }
        /// <summary>
        /// This gives the shared material itself, so a change reaches every renderer that shares
        /// it. Unity's material getter first gives this renderer its own copy.
        /// </summary>
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
        public Material[] sharedMaterials
        {
            // Only one material is kept. A longer array keeps its first entry and an empty or null
            // one clears it, while Unity keeps the whole array.
            get { return sharedMaterial == null ? new Material[0] : new[] { sharedMaterial }; }
            set { sharedMaterial = value != null && value.Length > 0 ? value[0] : null; }
        }
        public bool isVisible => enabled && go.activeInHierarchy;
        /// <summary>
        /// This is a zero-size box at the position, since there is no mesh. Unity's bounds enclose
        /// the rendered geometry.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class ParticleSystemRenderer : Renderer
    {
        public float lengthScale { get; set; } = 2;
    }

    public class ParticleSystem : Component
    {
        bool playing;
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying => playing;
        public void Play() => Play(true);
        public void Play(bool withChildren) => Set(true, withChildren);
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) => Set(false, withChildren);
        public void Clear() { }
        void Set(bool play, bool withChildren)
        {
            foreach (ParticleSystem p in withChildren ? go.GetComponentsInChildren<ParticleSystem>(true) : new[] { this }) p.playing = play;
        }
        internal override void EngineEnable() { if (playOnAwake) playing = true; }
        internal override void EngineDisable() { playing = false; }
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        float startedAt;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        // Playing until stopped; a clip with a length, unless looped, also ends after it.
        public bool isPlaying => playing && (loop || clip == null || clip.length <= 0 || Time.time - startedAt < clip.length);
        public void Play() { playing = true; startedAt = Time.time; }
        public void Stop() { playing = false; }
        internal override void EngineEnable() { if (playOnAwake && clip != null) Play(); }
        internal override void EngineDisable() { playing = false; }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (Object o in Scene.Find(typeof(Camera)))
                    if (o is Camera c && c.enabled && c.tag == "MainCamera") return c;
                return null;
            }
        }
        public float orthographicSize { get; set; } = 1;
        public int cullingMask { get; set; } = -1;

        // Orthographic: orthographicSize world units from the screen's centre to its top edge.
        float UnitsPerPixel => 2 * orthographicSize / Screen.height;
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = Vector3.Scale(transform.InverseTransformPoint(p), transform.lossyScale);
            return new Vector3(l.x / UnitsPerPixel + Screen.width / 2f, l.y / UnitsPerPixel + Screen.height / 2f, l.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            Vector3 ls = transform.lossyScale;
            float x = (s.x - Screen.width / 2f) * UnitsPerPixel, y = (s.y - Screen.height / 2f) * UnitsPerPixel;
            return transform.TransformPoint(new Vector3(x / ls.x, y / ls.y, s.z / ls.z));
        }
    }

    public class Collider2D : Behaviour { }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text ?? ""; }
        public string text { get; }
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
    }

    public enum FogMode { Linear = 1, Exponential, ExponentialSquared }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static Color fogColor { get; set; } = Color.gray;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300;
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }
}

// Stand-in for Unity's Animator and legacy Animation with blank clips: a clip is a name, a length
// and its animation events. Playing a clip advances with simulated time and sends each event to
// the object (as SendMessage does, with the parameter the receiving method takes) at its time.
// Host hook: Animator.AddClip(clip, trigger) maps the clip's name, as a state, and optionally a
// trigger to the clip; Animation uses Unity's own AddClip(clip, name) and clip.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    public sealed class AnimationEvent
    {
        public string functionName = "";
        public float time;
        public string stringParameter = "";
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
        public SendMessageOptions messageOptions = SendMessageOptions.RequireReceiver;
    }

    public class AnimationClip : Object
    {
        readonly List<AnimationEvent> eventList = new List<AnimationEvent>();
        // Settable here: the host gives blank clips their length.
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
        public bool isLooping => wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong;
        public AnimationEvent[] events
        {
            get { return eventList.ToArray(); }
            set { eventList.Clear(); eventList.AddRange(value); eventList.Sort((a, b) => a.time.CompareTo(b.time)); }
        }
        public void AddEvent(AnimationEvent e) { eventList.Add(e); eventList.Sort((a, b) => a.time.CompareTo(b.time)); }
    }

    // One clip being played: its time, and the events passed on the way.
    [Serializable]
    public sealed class AnimationState
    {
        internal float total;
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public bool enabled { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1;
        public float weight { get; set; } = 1;
        public WrapMode wrapMode { get; set; }
        public float length => clip.length;
        public float normalizedTime
        {
            get { return length > 0 ? total / length : 1; }
            set { time = total = value * length; }
        }

        internal void Start(float normalized)
        {
            enabled = true;
            time = total = normalized * length;
        }

        internal void Advance(GameObject go, float dt, bool loop)
        {
            if (!enabled) return;
            float from = time;
            time += dt * speed; total += dt * speed;
            if (length <= 0)
            {
                Fire(go, from, 0, true);
                enabled = loop;
                time = 0;
                return;
            }
            while (loop && time >= length && enabled)
            {
                Fire(go, from, length, false);
                time -= length; from = 0;
            }
            if (!loop && time >= length)
            {
                time = length;
                enabled = false;
                Fire(go, from, length, true);
                return;
            }
            Fire(go, from, time, false);
        }

        void Fire(GameObject go, float from, float to, bool endInclusive)
        {
            foreach (AnimationEvent e in clip.events)
                if (e.time >= from && (e.time < to || endInclusive && e.time <= to) && go && go.activeInHierarchy)
                    Send(go, e);
        }

        static void Send(GameObject go, AnimationEvent e)
        {
            bool found = false;
            foreach (Component c in go.comps.ToArray())
            {
                if (!(c is MonoBehaviour) || c.destroyed) continue;
                MethodInfo m = Messages.Find(c.GetType(), e.functionName, true);
                if (m == null) continue;
                found = true;
                ParameterInfo[] ps = m.GetParameters();
                Type t = ps.Length == 1 ? ps[0].ParameterType : null;
                object arg = t == null ? null : t == typeof(AnimationEvent) ? e : t == typeof(float) ? e.floatParameter
                    : t == typeof(int) ? e.intParameter : t == typeof(string) ? (object)e.stringParameter : e.objectReferenceParameter;
                Messages.Call(c, m, arg);
            }
            if (!found && e.messageOptions == SendMessageOptions.RequireReceiver)
                Debug.LogError("AnimationEvent '" + e.functionName + "' on animation '" + go.name + "' has no receiver!");
        }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float length { get; internal set; }
        public float normalizedTime { get; internal set; }
        public bool loop { get; internal set; }
        public float speed { get; internal set; }
    }

    public struct AnimationInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
    }

    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();
        readonly Dictionary<string, AnimationClip> states = new Dictionary<string, AnimationClip>();
        readonly Dictionary<string, string> triggers = new Dictionary<string, string>();
        [NonSerialized] readonly HashSet<string> setTriggers = new HashSet<string>();
        readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        /// <summary>
        /// Each layer holds one state and nothing is blended. Layer weights are stored and reported
        /// but change nothing, while Unity mixes layers by their weight.
        /// </summary>
        [NonSerialized] readonly SortedDictionary<int, AnimationState> layers = new SortedDictionary<int, AnimationState>();
        public float speed { get; set; } = 1;

        // Host hook: the clip becomes the state named clip.name (a "Layer.State" name may be played by
        // its state part too); SetTrigger(trigger) plays it on the base layer.
        public void AddClip(AnimationClip clip, string trigger = null)
        {
            states[clip.name] = clip;
            StringToHash(clip.name);
            if (trigger != null) { triggers[trigger] = clip.name; StringToHash(trigger); }
        }

        // A stable FNV-1a hash; the names seen are remembered so a hash can be turned back into one.
        public static int StringToHash(string name)
        {
            // The values differ from Unity's own hash, so a hash taken from Unity maps to no name
            // here. NameOf then gives the number's text, which matches no state.
            uint h = 2166136261;
            foreach (char ch in name) h = (h ^ ch) * 16777619;
            hashNames[(int)h] = name;
            return (int)h;
        }
        static string NameOf(int hash) => hashNames.TryGetValue(hash, out string n) ? n : hash.ToString();

        public void Play(string stateName) => Play(stateName, -1, 0);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (!states.TryGetValue(stateName, out AnimationClip clip) &&
                !states.TryGetValue(stateName.Substring(stateName.LastIndexOf('.') + 1), out clip))
            {
                Debug.LogWarning("Animator.Play: state '" + stateName + "' could not be found on " + name);
                return;
            }
            var s = new AnimationState { clip = clip, name = stateName };
            s.Start(normalizedTime);
            // A negative layer, such as the -1 passed by the shorter Play overloads, plays on
            // layer 0. Unity takes -1 to mean the first layer that has the state.
            layers[Math.Max(layer, 0)] = s;
        }
        public void Play(int stateNameHash) => Play(NameOf(stateNameHash));
        public void Play(int stateNameHash, int layer, float normalizedTime) => Play(NameOf(stateNameHash), layer, normalizedTime);
        public float GetLayerWeight(int layer) => layerWeights.TryGetValue(layer, out float w) ? w : layer == 0 ? 1 : 0;
        public void SetLayerWeight(int layer, float weight) => layerWeights[layer] = weight;

        public void SetTrigger(string name)
        {
            // A trigger mapped by AddClip switches to its clip at once on layer 0. Any other
            // trigger is only stored and nothing here acts on it, while Unity's controller uses
            // triggers in its transitions.
            if (triggers.TryGetValue(name, out string state)) Play(state, 0, 0);
            else setTriggers.Add(name);
        }
        public void SetTrigger(int id) => SetTrigger(NameOf(id));
        public void ResetTrigger(string name) => setTriggers.Remove(name);
        public void ResetTrigger(int id) => ResetTrigger(NameOf(id));

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => !layers.TryGetValue(layer, out var s) ? new AnimatorStateInfo { speed = 1 } :
            new AnimatorStateInfo { stateName = s.name, length = s.length, normalizedTime = s.normalizedTime, loop = s.clip.isLooping, speed = speed };
        public AnimationInfo[] GetCurrentAnimationClipState(int layer) =>
            !layers.TryGetValue(layer, out var s) ? new AnimationInfo[0] : new[] { new AnimationInfo { clip = s.clip, weight = GetLayerWeight(layer) } };

        internal void Tick()
        {
            if (!onEnabled) return;
            foreach (AnimationState s in new List<AnimationState>(layers.Values)) s.Advance(go, Time.deltaTime * speed, s.clip.isLooping);
        }
        internal override void EngineEnable() => EngineHost.animators.Add(this);
        internal override void EngineDisable() => EngineHost.animators.Remove(this);
    }

    public class Animation : Behaviour
    {
        readonly List<AnimationState> states = new List<AnimationState>();
        [NonSerialized] readonly List<string> queued = new List<string>();
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        public AnimationState this[string name] => states.Find(s => s.name == name);
        public int GetClipCount() => states.Count;
        public void AddClip(AnimationClip c, string newName) { RemoveClip(newName); states.Add(new AnimationState { clip = c, name = newName }); }
        public void RemoveClip(string clipName) => states.RemoveAll(s => s.name == clipName);

        public bool isPlaying => states.Exists(s => s.enabled);
        public bool IsPlaying(string name) => this[name]?.enabled == true;

        public bool Play() => clip != null && Play(clip.name);
        public bool Play(string animation)
        {
            AnimationState s = this[animation];
            if (s == null && clip != null && clip.name == animation) { AddClip(clip, animation); s = this[animation]; }
            if (s == null) return false;
            foreach (AnimationState o in states) o.enabled = false;
            s.Start(0);
            return true;
        }
        // PlayNow starts at once; CompleteOthers waits until nothing else plays.
        public AnimationState PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers)
        {
            // This returns the named state itself, or null while that name has not been added.
            // Unity returns a new copy of the state for each queued play.
            if (queue == QueueMode.PlayNow || !isPlaying) Play(animation);
            else queued.Add(animation);
            return this[animation];
        }
        public void Stop() { queued.Clear(); foreach (AnimationState s in states) { s.enabled = false; s.time = s.total = 0; } }
        public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.time = s.total = 0; } }

        internal void Tick()
        {
            if (!onEnabled) return;
            foreach (AnimationState s in states.ToArray())
            {
                WrapMode w = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode != WrapMode.Default ? wrapMode : s.clip.wrapMode;
                // PingPong plays like Loop, always forward, while Unity runs every second pass
                // backward. ClampForever counts as not looping, so the state stops at its end,
                // while Unity keeps playing its last frame.
                s.Advance(go, Time.deltaTime, w == WrapMode.Loop || w == WrapMode.PingPong);
            }
            if (queued.Count > 0 && !isPlaying) { string n = queued[0]; queued.RemoveAt(0); Play(n); }
        }
        internal override void EngineEnable()
        {
            EngineHost.animations.Add(this);
            if (playAutomatically && clip != null) Play();
        }
        internal override void EngineDisable() { EngineHost.animations.Remove(this); Stop(); }
    }
}

// Stand-in for Unity's MonoBehaviour: coroutines (yield null, WaitForSeconds on simulated time,
// WaitForEndOfFrame, nested enumerators and Coroutines, anything with isDone), StopCoroutine by
// enumerator, Coroutine or name, Invoke/InvokeRepeating/CancelInvoke/IsInvoking by method name;
// and the reflective message dispatch (private or public methods through the class hierarchy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float resumeAt;
        internal int frame;
        internal bool done;

        internal bool Ready(bool endOfFrame)
        {
            if (wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || frame >= Time.frameCount) return false;
            switch (wait)
            {
                case WaitForSeconds _: return Time.time >= resumeAt;
                case Coroutine c: return c.done;
                case null: return true;
            }
            PropertyInfo p = wait.GetType().GetProperty("isDone");
            return p == null || (bool)p.GetValue(wait);
        }

        // Runs the coroutine until its next yield or its end.
        internal void Run()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { done = true; Debug.LogException(e); return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator e2) { stack.Push(e2); continue; }
                wait = y;
                frame = Time.frameCount;
                if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                return;
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Begin(routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.Find(GetType(), methodName, value != null);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var r = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
            return Begin(r, methodName);
        }

        Coroutine Begin(IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (!go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = this, root = routine, method = method };
            co.stack.Push(routine);
            EngineHost.coroutines.Add(co);
            co.Run();
            return co;
        }

        public void StopCoroutine(IEnumerator routine) => Stop(c => c.root == routine);
        public void StopCoroutine(Coroutine routine) => Stop(c => c == routine);
        public void StopCoroutine(string methodName) => Stop(c => c.method == methodName);
        public void StopAllCoroutines() => Stop(c => true);
        void Stop(Predicate<Coroutine> match)
        {
            foreach (Coroutine c in EngineHost.coroutines)
                if (c.owner == (object)this && match(c)) c.done = true;
        }

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1);
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            EngineHost.invokes.Add(new Invocation { owner = this, method = methodName, at = Time.time + time, rate = repeatRate });
        public void CancelInvoke() => EngineHost.invokes.RemoveAll(i => i.owner == (object)this);
        public void CancelInvoke(string methodName) => EngineHost.invokes.RemoveAll(i => i.owner == (object)this && i.method == methodName);
        public bool IsInvoking() => EngineHost.invokes.Exists(i => i.owner == (object)this);
        public bool IsInvoking(string methodName) => EngineHost.invokes.Exists(i => i.owner == (object)this && i.method == methodName);
    }

    sealed class Invocation
    {
        internal MonoBehaviour owner;
        internal string method;
        internal float at, rate;
    }

    // Message methods looked up by name through the class hierarchy, cached per type.
    static class Messages
    {
        static readonly Dictionary<(Type, string, bool), MethodInfo> cache = new Dictionary<(Type, string, bool), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, bool withArg)
        {
            if (cache.TryGetValue((type, name, withArg), out var m)) return m;
            MethodInfo best = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && best == null; t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                    int n = mi.GetParameters().Length;
                    if (n > 1) continue;
                    if (best == null || (n == 1) == withArg) best = mi;
                }
            return cache[(type, name, withArg)] = best;
        }

        // Calls a message method if the component has one; exceptions are logged as Unity does.
        internal static bool Send(Component c, string name, object arg = null, bool withArg = true)
        {
            MethodInfo m = Find(c.GetType(), name, withArg && arg != null);
            if (m == null) return false;
            Call(c, m, arg);
            return true;
        }

        internal static void Call(Component c, MethodInfo m, object arg)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                if (arg == null && pt.IsValueType) arg = Activator.CreateInstance(pt);
                else if (arg is IConvertible && !pt.IsInstanceOfType(arg) && (pt.IsPrimitive || pt == typeof(string)))
                    arg = Convert.ChangeType(arg, pt, System.Globalization.CultureInfo.InvariantCulture);
                args = new[] { arg };
            }
            try
            {
                object r = m.Invoke(c, args);
                if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }
}

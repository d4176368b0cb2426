// Stand-in for the Unity engine, not the real engine: the frame loop that runs the game's
// behaviours (Start, fixed physics steps, Update, coroutines, Invoke, animators, end-of-frame
// destruction and scene loads), messages found by reflection, Time and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static int building;
        internal static bool inFixedStep;
        internal static double unscaledTime, time, fixedTime;
        internal static float unscaledDelta, delta;
        internal static int frame;

        internal class PendingInvoke { public MonoBehaviour owner; public string method; public double at; }

        internal static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
                foreach (GameObject g in Subtree(child.gameObject)) yield return g;
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            foreach (GameObject root in roots.ToArray())
                foreach (GameObject g in Subtree(root)) yield return g;
        }

        /// <summary>Brings the components of a subtree up to date with their object's activity:
        /// Awake once, then OnEnable, or OnDisable when they stop being live.</summary>
        internal static void Refresh(GameObject go)
        {
            if (building > 0) return;
            foreach (GameObject g in new List<GameObject>(Subtree(go)))
                foreach (Component c in g.components.ToArray()) Refresh(c);
        }

        internal static void Refresh(Component c)
        {
            if (building > 0 || c.destroyed) return;
            bool active = c.gameObject.activeInHierarchy;
            bool live = active && (!(c is Behaviour b) || b.enabled);
            if (active && !c.awoken)
            {
                c.awoken = true;
                c.EngineAwake();
                if (c.destroyed || !c.gameObject.activeInHierarchy) return;
            }
            if (live == c.live) return;
            c.live = live;
            if (live) c.EngineEnable();
            else c.EngineDisable(!active);
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (candidate.Name == name && candidate.GetParameters().Length <= 1 && !candidate.IsGenericMethod) { m = candidate; break; }
            methods[(type, name)] = m;
            return m;
        }

        /// <summary>Calls a message on one behaviour; an exception is logged and the frame goes on.</summary>
        internal static bool Send(MonoBehaviour target, string name, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (result is IEnumerator routine) target.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        internal static void SendToObject(GameObject go, string name, object arg)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) Send(mb, name, arg);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines) if (c.owner == (object)owner) c.done = true;
        }

        static void Step(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) { c.done = true; return; }
            }
            catch (Exception e) { c.done = true; Debug.LogException(e); return; }
            object y = c.routine.Current;
            c.yieldFrame = frame;
            c.wait = y;
            if (y is WaitForSeconds w) c.until = time + w.seconds;
            else if (y is WaitForSecondsRealtime r) c.until = unscaledTime + r.seconds;
            else if (y is IEnumerator nested && !(y is Coroutine)) c.wait = StartCoroutine(c.owner, nested);
        }

        static bool Ready(Coroutine c)
        {
            switch (c.wait)
            {
                case WaitForSeconds _: return time >= c.until - 1e-6;
                case WaitForSecondsRealtime _: return unscaledTime >= c.until - 1e-6;
                case WaitUntil u: return u.predicate();
                case WaitForFixedUpdate _: return false;
                case AsyncOperation op: return op.isDone;
                case Coroutine other: return other.done;
                default: return c.yieldFrame < frame;
            }
        }

        static void RunCoroutines(bool fixedStep)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed) { c.done = true; continue; }
                if (fixedStep ? c.wait is WaitForFixedUpdate : Ready(c)) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>Runs one frame of the given real length.</summary>
        internal static void Frame(float seconds)
        {
            frame++;
            unscaledDelta = seconds;
            unscaledTime += seconds;
            delta = seconds * Time.timeScale;
            time += delta;
            Input.NextFrame();

            foreach (GameObject go in new List<GameObject>(AllObjects()))
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.live && !mb.started)
                    {
                        mb.started = true;
                        Send(mb, "Start", null);
                    }

            // Fixed steps here only simulate physics and resume WaitForFixedUpdate coroutines; no
            // FixedUpdate message is ever sent, while Unity calls FixedUpdate on every enabled
            // behaviour at each step.
            while (fixedTime + Time.fixedDeltaTime <= time + 1e-9)
            {
                fixedTime += Time.fixedDeltaTime;
                inFixedStep = true;
                Physics2D.Simulate(Time.fixedDeltaTime);
                RunCoroutines(true);
                inFixedStep = false;
            }

            // Only Update is sent; LateUpdate, which Unity calls after every Update of the frame,
            // is never sent here.
            ForEachLive(c => { if (c is MonoBehaviour mb && mb.started) Send(mb, "Update", null); });
            RunCoroutines(false);
            foreach (PendingInvoke i in invokes.ToArray())
            {
                if (i.at > time + 1e-6) continue;
                invokes.Remove(i);
                if (!i.owner.destroyed) Send(i.owner, i.method, null);
            }
            ForEachLive(c => c.EngineUpdate());
            SceneManagement.SceneManager.Tick();
            EndOfFrame();
        }

        static void ForEachLive(Action<Component> action)
        {
            foreach (GameObject go in new List<GameObject>(AllObjects()))
                foreach (Component c in go.components.ToArray())
                    if (c.live && !c.destroyed) action(c);
        }

        internal static void EndOfFrame()
        {
            while (destroyQueue.Count > 0)
            {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        /// <summary>
        /// Destroying a Transform component is silently ignored here, whereas Unity refuses it and
        /// logs an error.
        /// </summary>
        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                List<GameObject> all = new List<GameObject>(Subtree(go));
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray()) Shut(c);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                roots.Remove(go);
                foreach (GameObject g in all)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) c.destroyed = true;
                }
            }
            else if (o is Component c && !(c is Transform))
            {
                Shut(c);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }

        static void Shut(Component c)
        {
            if (c.destroyed) return;
            if (c.live) { c.live = false; c.EngineDisable(true); }
            if (c.awoken) c.EngineDestroy();
            if (c is MonoBehaviour mb) StopCoroutines(mb);
        }

        internal static string Describe(object o) => o?.ToString() ?? "Null";
    }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal double until;
        internal int yieldFrame;
        internal bool done;
    }

    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public class WaitForSecondsRealtime : YieldInstruction { internal float seconds; public WaitForSecondsRealtime(float time) { seconds = time; } }
    public class WaitForFixedUpdate : YieldInstruction { }
    public class WaitUntil : YieldInstruction { internal Func<bool> predicate; public WaitUntil(Func<bool> predicate) { this.predicate = predicate; } }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1;
        public static float deltaTime => Engine.inFixedStep ? fixedDeltaTime : Engine.delta;
        public static float unscaledDeltaTime => Engine.unscaledDelta;
        public static float time => (float)Engine.time;
        public static double timeAsDouble => Engine.time;
        public static float unscaledTime => (float)Engine.unscaledTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) => Host.Write(Engine.Describe(message));
        public static void LogError(object message)
        {
            Host.errors.Add(Engine.Describe(message));
            Host.Write("Error: " + Engine.Describe(message));
        }
        public static void LogException(Exception e)
        {
            Host.errors.Add(e.ToString());
            Host.Write("Exception: " + e);
        }
        /// <summary>
        /// DrawLine draws nothing here; in Unity it draws the line in the Scene view for the given
        /// duration.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    /// <summary>
    /// Both Gizmos calls are empty here; in Unity they draw wire shapes in the Scene view.
    /// </summary>
    public static class Gizmos
    {
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}

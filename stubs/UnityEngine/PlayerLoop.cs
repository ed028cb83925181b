// Stand-in for Unity's player loop: Awake/OnEnable/Start/Update/LateUpdate/FixedUpdate/OnDisable/OnDestroy,
// coroutines, Invoke, SendMessage and Time. The host calls PlayerLoop.Frame() once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal float m_WaitUntil;
        internal object m_Wait;
        internal bool m_Done;
    }

    public static class PlayerLoop
    {
        // Raised once a frame after the components' Update (per-frame polling of UniRx).
        public static event Action onUpdate;
        // Raised at the end of each frame, after destroys.
        public static event Action onEndOfFrame;

        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Timer> s_Timers = new List<Timer>();
        static readonly List<MonoBehaviour> s_Deferred = new List<MonoBehaviour>();
        static int s_DeferDepth;
        static float s_FixedAccumulator;

        class Timer
        {
            public float at; public Action action; public MonoBehaviour owner;
        }

        public static void Frame() { Frame(1f / 60f); }

        public static void Frame(float dt)
        {
            Time.unscaledDeltaTime = dt;
            // deltaTime is the scaled dt with no upper limit. Unity caps it at
            // Time.maximumDeltaTime (a third of a second by default), which also bounds how many
            // fixed steps a single long frame catches up.
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.NewFrame();
            SceneManager.ProcessLoads();

            s_FixedAccumulator += Time.deltaTime;
            while (s_FixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                // During these FixedUpdate calls, Time.deltaTime keeps the whole frame's value.
                // Unity makes deltaTime return Time.fixedDeltaTime inside FixedUpdate.
                foreach (var b in Running()) Call(b, "FixedUpdate");
            }

            foreach (var b in Running()) StartIfNeeded(b);
            foreach (var b in Running()) if (b.m_Started) Call(b, "Update");
            RunTimers();
            ResumeCoroutines(null);
            if (onUpdate != null) foreach (Action a in onUpdate.GetInvocationList()) Guard(a);
            Animator.UpdateAll(Time.deltaTime);
            DG.Tweening.DOTween.ManualUpdate(Time.deltaTime, Time.unscaledDeltaTime);
            foreach (var b in Running()) if (b.m_Started) Call(b, "LateUpdate");
            ProcessDestroys();
            ResumeCoroutines(typeof(WaitForEndOfFrame));
            onEndOfFrame?.Invoke();
            ProcessDestroys();
        }

        static List<MonoBehaviour> Running()
        {
            return s_Behaviours.Where(b => !b.m_Destroyed && b.m_Enabled && b.m_Awoken && b.gameObject.activeInHierarchy).ToList();
        }

        static void StartIfNeeded(MonoBehaviour b)
        {
            if (b.m_Started || b.m_Destroyed || !b.isActiveAndEnabled) return;
            b.m_Started = true;
            var m = FindMethod(b.GetType(), "Start");
            if (m == null) return;
            object result = Guard(b, m, null);
            if (result is IEnumerator e) StartCoroutine(b, e);
        }

        internal static void ProcessDestroys()
        {
            while (s_PendingDestroy.Count > 0)
            {
                var list = s_PendingDestroy.ToList();
                s_PendingDestroy.Clear();
                foreach (var o in list) if (!o.m_Destroyed) o.DestroyNow();
            }
        }

        // ---- lifecycle ----
        internal static void ComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            s_Behaviours.Add(mb);
            if (!c.gameObject.IsInScene) return;
            if (s_DeferDepth > 0) { s_Deferred.Add(mb); return; }
            if (c.gameObject.activeInHierarchy) AwakeAndEnable(mb);
        }

        // Host: objects made between BeginDefer and EndDefer (a scene being built) get Awake/OnEnable
        // only at EndDefer, once all their fields are set, as when Unity loads a scene.
        public static void BeginDefer() { s_DeferDepth++; }
        public static void EndDefer()
        {
            if (--s_DeferDepth > 0) return;
            var list = s_Deferred.ToList();
            s_Deferred.Clear();
            foreach (var mb in list)
                if (!mb.m_Destroyed && mb.gameObject.IsInScene && mb.gameObject.activeInHierarchy) AwakeAndEnable(mb);
        }

        // Every behaviour of the copy joins the loop; the active ones wake now, the others when activated.
        internal static void Awaken(GameObject root)
        {
            foreach (var go in root.Tree(true).ToList())
                foreach (var mb in go.m_Components.OfType<MonoBehaviour>().ToList())
                {
                    if (!s_Behaviours.Contains(mb)) s_Behaviours.Add(mb);
                    if (!go.activeInHierarchy) continue;
                    if (s_DeferDepth > 0) s_Deferred.Add(mb);
                    else AwakeAndEnable(mb);
                }
        }

        static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (mb.m_Destroyed) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_OnEnableCalled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.m_OnEnableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (var g in go.Tree(true).ToList())
            {
                if (g != go && !g.m_ActiveSelf) continue;
                foreach (var mb in g.m_Components.OfType<MonoBehaviour>().ToList())
                {
                    if (active) { if (s_DeferDepth > 0) s_Deferred.Add(mb); else AwakeAndEnable(mb); }
                    else Disable(mb);
                }
                if (!active) StopCoroutinesOf(g);
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.gameObject.IsInScene || !mb.gameObject.activeInHierarchy) return;
            if (mb.m_Enabled) AwakeAndEnable(mb); else Disable(mb);
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_OnEnableCalled) return;
            mb.m_OnEnableCalled = false;
            Call(mb, "OnDisable");
        }

        internal static void Destroying(MonoBehaviour mb)
        {
            if (mb.gameObject.IsInScene)
            {
                Disable(mb);
                if (mb.m_Awoken) Call(mb, "OnDestroy");
            }
            s_Behaviours.Remove(mb);
            s_Coroutines.RemoveAll(c => c.m_Owner == mb);
            s_Timers.RemoveAll(t => t.owner == mb);
        }

        static void StopCoroutinesOf(GameObject g)
        {
            s_Coroutines.RemoveAll(c => c.m_Owner != null && c.m_Owner.m_GameObject == g);
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return s_Methods[(type, name)] = m;
        }

        static void Call(Object target, string name)
        {
            var m = FindMethod(target.GetType(), name);
            if (m != null && m.GetParameters().Length == 0) Guard(target, m, null);
        }

        // Calls a message method with no or one argument; true when the target has it.
        internal static bool Message(Object target, string name, object value)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null) return false;
            var ps = m.GetParameters();
            object result = Guard(target, m, ps.Length == 0 ? null : new[] { value });
            if (result is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e);
            return true;
        }

        // An exception in one script is logged and the loop goes on, as in Unity.
        static object Guard(Object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        // Host and stand-ins: a throw in a callback (a tween's, a subscriber's, a click's) is logged and the frame goes on.
        public static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_Owner = owner };
            co.m_Stack.Push(routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                co.m_Done = true;
                return co;
            }
            Step(co);
            if (!co.m_Done) s_Coroutines.Add(co);
            return co;
        }

        static void ResumeCoroutines(Type phase)
        {
            foreach (var co in s_Coroutines.ToList())
            {
                if (co.m_Done || co.m_Owner.m_Destroyed) { s_Coroutines.Remove(co); continue; }
                if (!Ready(co, phase)) continue;
                Step(co);
                if (co.m_Done) s_Coroutines.Remove(co);
            }
        }

        static bool Ready(Coroutine co, Type phase)
        {
            var w = co.m_Wait;
            if (phase != null) return w != null && w.GetType() == phase;
            if (w is WaitForEndOfFrame) return false;
            if (w is WaitForSeconds) return Time.time >= co.m_WaitUntil;
            if (w is Coroutine c) return c.m_Done;
            if (w is AsyncOperation op) return op.isDone;
            return true;
        }

        static void Step(Coroutine co)
        {
            co.m_Wait = null;
            while (co.m_Stack.Count > 0)
            {
                var top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.m_Done = true; return; }
                if (!more) { co.m_Stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                co.m_Wait = y;
                if (y is WaitForSeconds ws) co.m_WaitUntil = Time.time + ws.m_Seconds;
                return;
            }
            co.m_Done = true;
        }

        // ---- timers and Invoke ----
        internal static void Schedule(float delay, Action action)
        {
            s_Timers.Add(new Timer { at = Time.time + delay, action = action });
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            s_Timers.Add(new Timer { at = Time.time + delay, owner = owner, action = () => Call(owner, method) });
        }

        static void RunTimers()
        {
            foreach (var t in s_Timers.Where(t => t.at <= Time.time).ToList())
            {
                if (t.owner != null && t.owner.m_Destroyed) { s_Timers.Remove(t); continue; }
                s_Timers.Remove(t);
                t.action();
            }
        }

        // A static field that holds engine objects, directly or in an array, list or property of them.
        static bool HoldsObjects(Type t)
        {
            return typeof(Object).IsAssignableFrom(t) || (t.IsArray && HoldsObjects(t.GetElementType())) || (t.IsGenericType && t.GetGenericArguments().Any(HoldsObjects));
        }

        // Host: forget everything between runs (tests), as a new play session would; static
        // references to engine objects are cleared as a domain reload would clear them.
        public static void Reset()
        {
            foreach (var t in typeof(PlayerLoop).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
                for (var b = t; b != null; b = b.BaseType)
                    if (!b.ContainsGenericParameters)
                        foreach (var f in b.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if (HoldsObjects(f.FieldType) && !f.IsLiteral && !f.IsInitOnly) f.SetValue(null, null);
            foreach (var o in Object.s_Live.ToList()) o.m_Destroyed = true;
            Object.s_Live.Clear();
            s_Behaviours.Clear(); s_PendingDestroy.Clear(); s_Coroutines.Clear(); s_Timers.Clear(); s_Deferred.Clear();
            s_DeferDepth = 0; s_FixedAccumulator = 0f;
            onUpdate = null; onEndOfFrame = null;
            Time.timeScale = 1f; QualitySettings.s_Level = 2;
            Resources.s_Cache.Clear();
            SceneManager.Reset();
            UnityEngine.Purchasing.UnityPurchasing.Reset(); UnityEngine.Advertisements.Advertisement.Reset();
            UnityEngine.Analytics.Analytics.Reset(); GoogleAnalyticsV4.Reset();
        }
    }
}

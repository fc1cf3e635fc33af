// Stand-in for Unity's player loop: message calls (Awake/OnEnable/Start/Update...), coroutines, Invoke, deferred Destroy, Time; PlayerLoopRunner is the stand-in-only driver (frames, and Pause: the app in the background).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Drives a simulated Unity frame loop. Each Step advances the clock by a fixed FrameTime
    /// scaled by timeScale, then runs, in order: pending Start calls, as many FixedUpdate passes as
    /// the accumulated time allows, Update, due Invokes, async operations, coroutines, tweens,
    /// LateUpdate, end-of-frame coroutines and due deferred destroys. Message methods are found by
    /// reflection and cached per type and name. Exceptions they throw are logged rather than passed
    /// on. Time reads the clock fields that Step and Pause advance.
    /// </summary>
    public static class Time
    {
        internal static float s_Time, s_Unscaled, s_FixedTime;
        internal static bool s_InFixed;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Never read in this stub, so no frame is clamped by it; in Unity it caps deltaTime after
        /// a long frame.
        /// </summary>
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float unscaledDeltaTime => PlayerLoopRunner.FrameTime;
        public static float deltaTime => s_InFixed ? fixedDeltaTime : PlayerLoopRunner.FrameTime * timeScale;
        /// <summary>
        /// Unsmoothed in this stub: it equals deltaTime, whereas Unity gives a smoothed average
        /// over recent frames.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float time => s_InFixed ? s_FixedTime : s_Time;
        public static float fixedTime => s_FixedTime;
        public static float unscaledTime => s_Unscaled;
        /// <summary>
        /// Same value as unscaledTime in this stub, moving only by whole frames and by Pause;
        /// Unity's realtimeSinceStartup reads the real clock and changes within a frame.
        /// </summary>
        public static float realtimeSinceStartup => s_Unscaled;
        public static float timeSinceLevelLoad => s_Time - SceneManagement.SceneManager.s_LoadTime;
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float m_Seconds; public WaitForSeconds(float seconds) { m_Seconds = seconds; } }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner; internal IEnumerator m_Routine; internal bool m_Done;
        internal Func<bool> m_Ready; internal bool m_EndOfFrame; internal int m_Frame; internal Coroutine m_Waiter;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Action m_Finish; internal bool m_Done;
        public bool isDone => m_Done;
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// Stored but never read in this stub; Unity uses it to order queued async operations.
        /// </summary>
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        // called once a frame by the player loop until done
        internal virtual void Tick()
        {
            if (!allowSceneActivation) { progress = 0.9f; return; }
            // Once activation is allowed, the whole operation finishes on a single tick in this
            // stub, whereas in Unity it lasts as long as the load takes.
            m_Finish?.Invoke(); progress = 1f; m_Done = true; completed?.Invoke(this);
        }
    }

    public static class PlayerLoopRunner
    {
        public static float FrameTime = 1f / 60f;
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour mb, string name, float due, float repeat)> s_Invokes = new List<(MonoBehaviour, string, float, float)>();
        static readonly List<(Object obj, float due)> s_Destroys = new List<(Object, float)>();
        internal static readonly List<AsyncOperation> s_Operations = new List<AsyncOperation>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static float s_FixedAccum;
        public static event Action OnReset;

        static MonoBehaviour[] Behaviours() => GameObject.LiveObjects().SelectMany(g => g.m_Components.OfType<MonoBehaviour>()).ToArray();
        static bool Running(MonoBehaviour b) => !b.m_Destroyed && b.m_Started && b.enabled && b.gameObject.activeInHierarchy;

        public static void Step()
        {
            // a real frame lasts long enough for the work a frame hands to the thread pool (LocalDataMgr's parse) to end; so the run repeats exactly
            System.Threading.SpinWait.SpinUntil(PoolIdle, 2000);
            Time.frameCount++;
            float dt = FrameTime * Time.timeScale;
            Time.s_Time += dt; Time.s_Unscaled += FrameTime;
            RunStarts();
            s_FixedAccum += dt;
            while (Time.fixedDeltaTime > 0 && s_FixedAccum >= Time.fixedDeltaTime - 1e-6f)
            {
                s_FixedAccum -= Time.fixedDeltaTime; Time.s_FixedTime += Time.fixedDeltaTime; Time.s_InFixed = true;
                try { foreach (var b in Behaviours()) if (Running(b)) Call(b, "FixedUpdate"); Physics.SendTriggers(); } finally { Time.s_InFixed = false; }
            }
            foreach (var b in Behaviours()) if (Running(b)) Call(b, "Update");
            RunInvokes();
            foreach (var op in s_Operations.ToArray()) { if (!op.m_Done) Guard(op.Tick); if (op.m_Done) s_Operations.Remove(op); }
            RunCoroutines(false);
            DG.Tweening.DOTween.Tick();
            foreach (var b in Behaviours()) if (Running(b)) Call(b, "LateUpdate");
            RunCoroutines(true);
            foreach (var d in s_Destroys.ToArray()) if (d.due <= Time.time) { s_Destroys.Remove(d); DestroyNow(d.obj); }
            Input.EndFrame();
        }

        static bool PoolIdle()
        {
            System.Threading.ThreadPool.GetAvailableThreads(out int free, out _);
            System.Threading.ThreadPool.GetMaxThreads(out int max, out _);
            int busy = max - free - (System.Threading.Thread.CurrentThread.IsThreadPoolThread ? 1 : 0);
            return busy <= 0 && System.Threading.ThreadPool.PendingWorkItemCount == 0;
        }

        public static void Run(float seconds) { int n = (int)Math.Ceiling(seconds / FrameTime - 1e-4); for (int i = 0; i < n; i++) Step(); }

        public static void Quit()
        {
            foreach (var b in Behaviours()) if (b.m_Awoken) Call(b, "OnApplicationQuit");
            PlayerPrefs.Save();
            foreach (var g in GameObject.LiveObjects()) if (g.transform.m_Parent == null) DestroyNow(g);
        }

        // stand-in only: the app goes to the background for that long and comes back; no frame runs, the real time moves on
        public static void Pause(float seconds)
        {
            foreach (var b in Behaviours()) if (b.m_Awoken) Call(b, "OnApplicationPause", true);
            Time.s_Unscaled += seconds;
            foreach (var b in Behaviours()) if (b.m_Awoken) Call(b, "OnApplicationPause", false);
        }

        // stand-in only: forgets every object, coroutine, tween, scene and the clock, without calling the game
        public static void Reset()
        {
            foreach (var g in GameObject.s_All) { g.m_Destroyed = true; foreach (var c in g.m_Components) c.m_Destroyed = true; }
            GameObject.s_All.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_Destroys.Clear(); s_Operations.Clear();
            Time.s_Time = Time.s_Unscaled = Time.s_FixedTime = s_FixedAccum = 0f; Time.frameCount = 0; Time.timeScale = 1f;
            SceneManagement.SceneManager.ResetAll(); Input.ResetAll(); Resources.s_Cache.Clear(); DG.Tweening.DOTween.KillAll();
            EventSystems.EventSystem.current = null; Screen.SetSize(1920, 1080); Camera.s_Cameras.Clear();
            OnReset?.Invoke();
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (var b in Behaviours())
                    if (!b.m_Started && b.m_Awoken && b.enabled && b.gameObject.activeInHierarchy && !b.m_Destroyed) { b.m_Started = true; any = true; Call(b, "Start"); }
            }
        }

        static void Guard(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

        static MethodInfo Find(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return s_Methods[(type, name)] = m;
        }
        internal static object CallByName(object target, string name, object arg)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }
        static void Call(MonoBehaviour b, string name, object arg = null) { if (!b.m_Destroyed) CallByName(b, name, arg); }

        // Awake (once) and OnEnable for a behaviour that becomes active and enabled
        internal static void Activate(MonoBehaviour b)
        {
            if (b.m_Destroyed || b.gameObject.m_IsAsset) return;
            if (!b.m_Awoken) { b.m_Awoken = true; Call(b, "Awake"); }
            if (b.enabled && !b.m_OnEnabled && b.gameObject.activeInHierarchy && !b.m_Destroyed) { b.m_OnEnabled = true; Call(b, "OnEnable"); }
        }
        internal static void Deactivate(MonoBehaviour b)
        {
            if (b.m_OnEnabled) { b.m_OnEnabled = false; Call(b, "OnDisable"); }
        }
        internal static void ActivateTree(GameObject go)
        {
            if (!go.m_ActiveSelf || go.m_Destroyed) return;
            foreach (var b in go.m_Components.OfType<MonoBehaviour>().ToArray()) Activate(b);
            foreach (var c in go.transform.m_Children.ToArray()) ActivateTree(c.gameObject);
        }
        static void DeactivateTree(GameObject go)
        {
            if (!go.m_ActiveSelf) return;
            foreach (var b in go.m_Components.OfType<MonoBehaviour>().ToArray()) { Deactivate(b); StopCoroutines(b, c => true); }
            foreach (var c in go.transform.m_Children.ToArray()) DeactivateTree(c.gameObject);
        }
        internal static void HierarchyActiveChanged(GameObject go, bool wasActive)
        {
            if (go.m_IsAsset) return;
            bool now = go.activeInHierarchy;
            if (now && !wasActive) ActivateTree(go);
            else if (!now && wasActive) { bool s = go.m_ActiveSelf; go.m_ActiveSelf = true; DeactivateTreeUnder(go); go.m_ActiveSelf = s; }
        }
        static void DeactivateTreeUnder(GameObject go) => DeactivateTree(go);

        internal static void QueueDestroy(Object obj, float t) => s_Destroys.Add((obj, Time.time + t));
        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) DeactivateTree(go);
                DestroyTree(go);
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                go.transform.m_Parent = null;
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour b) { Deactivate(b); if (b.m_Awoken) Call(b, "OnDestroy"); Forget(b); }
                c.gameObject.m_Components.Remove(c); c.m_Destroyed = true;
            }
            else if (!(obj is Transform)) obj.m_Destroyed = true;
        }
        static void DestroyTree(GameObject go)
        {
            foreach (var b in go.m_Components.OfType<MonoBehaviour>().ToArray()) { if (b.m_Awoken) Call(b, "OnDestroy"); Forget(b); }
            foreach (var ch in go.transform.m_Children.ToArray()) DestroyTree(ch.gameObject);
            foreach (var c in go.m_Components) c.m_Destroyed = true;
            go.m_Destroyed = true; GameObject.s_All.Remove(go);
        }
        static void Forget(MonoBehaviour b) { StopCoroutines(b, c => true); s_Invokes.RemoveAll(i => i.mb == b); }

        // coroutines: run to the first yield at once, then resume each frame when what they wait for is ready
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            var co = new Coroutine { m_Owner = owner, m_Routine = routine };
            if (!owner.gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!"); co.m_Done = true; return co; }
            s_Coroutines.Add(co); Advance(co); return co;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in s_Coroutines.Where(c => c.m_Owner == owner && which(c)).ToArray()) { c.m_Done = true; s_Coroutines.Remove(c); }
        }
        static void Advance(Coroutine co)
        {
            bool more;
            try { more = co.m_Routine.MoveNext(); } catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { co.m_Done = true; s_Coroutines.Remove(co); if (co.m_Waiter != null && !co.m_Waiter.m_Done) Advance(co.m_Waiter); return; }
            var y = co.m_Routine.Current; co.m_EndOfFrame = false; co.m_Frame = Time.frameCount;
            switch (y)
            {
                case WaitForSeconds w: { float end = Time.time + w.m_Seconds; co.m_Ready = () => Time.time >= end - 1e-5f; break; }
                case WaitForEndOfFrame _: co.m_EndOfFrame = true; co.m_Ready = () => true; break;
                case Coroutine c: co.m_Ready = () => c.m_Done; break;
                case AsyncOperation op: co.m_Ready = () => op.isDone; break;
                case CustomYieldInstruction cy: co.m_Ready = () => !cy.keepWaiting; break;
                case IEnumerator e:
                    {
                        var child = new Coroutine { m_Owner = co.m_Owner, m_Routine = e }; s_Coroutines.Add(child); Advance(child);
                        if (child.m_Done) { Advance(co); return; }
                        child.m_Waiter = co; co.m_Ready = () => child.m_Done; break;
                    }
                default: co.m_Ready = () => true; break;
            }
        }
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Done || co.m_EndOfFrame != endOfFrame || (!endOfFrame && co.m_Frame == Time.frameCount)) continue;
                if (co.m_Owner.m_Destroyed) { co.m_Done = true; s_Coroutines.Remove(co); continue; }
                if (co.m_Ready()) Advance(co);
            }
        }

        internal static void AddInvoke(MonoBehaviour b, string name, float t, float repeat) => s_Invokes.Add((b, name, Time.time + t, repeat));
        internal static void CancelInvoke(MonoBehaviour b, string name) => s_Invokes.RemoveAll(i => i.mb == b && (name == null || i.name == name));
        internal static bool IsInvoking(MonoBehaviour b, string name) => s_Invokes.Any(i => i.mb == b && i.name == name);
        static void RunInvokes()
        {
            foreach (var inv in s_Invokes.OrderBy(i => i.due).ToArray())
            {
                if (inv.due > Time.time + 1e-5f || !s_Invokes.Remove(inv)) continue;
                if (inv.mb.m_Destroyed) continue;
                if (inv.repeat > 0) s_Invokes.Add((inv.mb, inv.name, inv.due + inv.repeat, inv.repeat));
                Call(inv.mb, inv.name);
            }
        }
    }
}

// Stand-in for the Unity engine (UnityEngine): the headless frame loop that hosts (example, tests) drive instead of the Unity player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Runs frames like the Unity player: Start for new behaviours, FixedUpdate, Update, Invoke timers,
    /// coroutines, LateUpdate, end-of-frame coroutines, then the destroy queue. Time advances at the frame start.
    /// </summary>
    public static class FrameLoop
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<Behaviour> s_behaviours = new List<Behaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        static readonly List<Object> s_destroyQueue = new List<Object>();
        static readonly List<(Object obj, double time)> s_delayedDestroy = new List<(Object, double)>();
        static readonly List<Object> s_assets = new List<Object>();
        static readonly List<Action> s_frameStartActions = new List<Action>();
        static bool s_objectsDirty, s_behavioursDirty;

        sealed class InvokeEntry { public MonoBehaviour Owner; public string Method; public double Time; public float Repeat; public int Frame; public bool Dead; }

        /// <summary>Number of frames run since the last Reset (also Time.frameCount).</summary>
        public static int Frame { get; private set; }
        /// <summary>True while end-of-frame coroutines run.</summary>
        public static bool InEndOfFrame { get; private set; }
        /// <summary>Exceptions thrown by game code that the loop caught and logged (as Unity does).</summary>
        public static List<Exception> Exceptions { get; } = new List<Exception>();
        /// <summary>When true, exceptions thrown by game code propagate to the host instead of being logged.</summary>
        public static bool ThrowExceptions { get; set; }
        /// <summary>Raised by Reset so other stand-ins can clear their static state.</summary>
        public static event Action OnReset;

        public static void RunFrame(float deltaTime = 1f / 60f)
        {
            Frame++;
            Time.Advance(deltaTime);
            Input.BeginFrame();
            foreach (var a in s_frameStartActions.ToArray()) a();
            // delayed destroys whose time came
            for (int i = s_delayedDestroy.Count - 1; i >= 0; i--)
                if (Time.s_time + 1e-6 >= s_delayedDestroy[i].time) { QueueDestroy(s_delayedDestroy[i].obj, 0f); s_delayedDestroy.RemoveAt(i); }

            var snapshot = s_behaviours.ToArray();
            foreach (var b in snapshot)
                if (!b.m_started && b.m_enabledState && !b.m_destroyed) { b.m_started = true; b.Safe(b.HookStart); }
            foreach (var b in snapshot)
                if (b.m_started && b.m_enabledState && !b.m_destroyed) b.Safe(b.HookFixedUpdate);
            try { Physics2D.Step(); } catch (Exception e) { ReportException(e); }
            foreach (var b in snapshot)
                if (b.m_started && b.m_enabledState && !b.m_destroyed) b.Safe(b.HookUpdate);
            RunInvokes();
            RunCoroutines(false);
            foreach (var b in snapshot)
                if (b.m_started && b.m_enabledState && !b.m_destroyed) b.Safe(b.HookLateUpdate);
            InEndOfFrame = true;
            try { RunCoroutines(true); } finally { InEndOfFrame = false; }
            ProcessDestroyQueue();
            Compact();
            PlayerPrefs.FlushIfDirty();
        }

        public static void RunFrames(int n, float dt = 1f / 60f)
        {
            for (int i = 0; i < n; i++) RunFrame(dt);
        }
        /// <summary>Runs frames until the condition holds (checked before each frame) or maxFrames ran; returns whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 10000, float dt = 1f / 60f)
        {
            for (int i = 0; i < maxFrames; i++) { if (condition()) return true; RunFrame(dt); }
            return condition();
        }
        /// <summary>Runs frames covering the given seconds of game time.</summary>
        public static void RunSeconds(float seconds, float dt = 1f / 60f)
        {
            int n = (int)Math.Ceiling(seconds / dt - 1e-4);
            RunFrames(n, dt);
        }

        /// <summary>A tap/click at a screen position: mouse button 0 (and one touch) is down next frame, up the frame after.</summary>
        public static void Tap(Vector3 screenPosition) => Input.QueueTap(screenPosition);
        /// <summary>Starts a held touch/mouse press at a screen position next frame (Began, then Stationary/Moved each frame) until TouchUp.</summary>
        public static void TouchDown(Vector3 screenPosition) => Input.QueuePress(screenPosition);
        /// <summary>Moves the held touch (phase Moved next frame).</summary>
        public static void TouchMove(Vector3 screenPosition) => Input.MoveTouch(screenPosition);
        /// <summary>Releases the held touch: phase Ended next frame.</summary>
        public static void TouchUp() => Input.QueueRelease();

        /// <summary>Sends OnApplicationPause(paused) to every active behaviour, as the player does when the app is sent to the background.</summary>
        public static void SendApplicationPause(bool paused) => Broadcast(m => m.Msgs.OnApplicationPause, paused);
        public static void SendApplicationQuit() => Broadcast(m => m.Msgs.OnApplicationQuit, null);
        static void Broadcast(Func<MonoBehaviour, System.Reflection.MethodInfo> pick, object arg)
        {
            foreach (var b in s_behaviours.ToArray())
                if (b is MonoBehaviour mb && mb.m_enabledState && !mb.m_destroyed) MessageCache.Call(mb, pick(mb), arg);
        }

        public static void Reset() => Reset(false);
        /// <summary>Destroys every object, clears coroutines/invokes/caches and resets time and input. PlayerPrefs held in memory are cleared unless kept.</summary>
        public static void Reset(bool keepPlayerPrefs)
        {
            foreach (var go in s_objects.ToArray())
                if (go && go.transform.parent == null) go.DestroyNow();
            foreach (var go in s_objects.ToArray()) if (go) go.DestroyNow();
            s_objects.Clear(); s_behaviours.Clear(); s_coroutines.Clear(); s_invokes.Clear();
            s_destroyQueue.Clear(); s_delayedDestroy.Clear(); s_assets.Clear(); s_frameStartActions.Clear();
            Frame = 0;
            Time.ResetAll();
            Input.ResetAll();
            Resources.ClearCache();
            Physics2D.ResetState();
            SceneWiring.ResetState();
            SceneManagement.SceneManager.ResetState();
            if (!keepPlayerPrefs && PlayerPrefs.StoragePath == null) PlayerPrefs.DeleteAll();
            Application.ResetState();
            try { OnReset?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
            Exceptions.Clear();
        }

        // ---- objects ----
        /// <summary>Every live GameObject in the scene (including inactive ones), in creation order.</summary>
        public static IReadOnlyList<GameObject> SceneObjects => s_objects;
        internal static void RegisterGameObject(GameObject go) => s_objects.Add(go);
        internal static void UnregisterGameObject(GameObject go) { s_objectsDirty = true; }
        internal static void RegisterBehaviour(Behaviour b) => s_behaviours.Add(b);
        internal static void UnregisterBehaviour(Behaviour b) { s_behavioursDirty = true; }
        internal static void RegisterAsset(Object o) => s_assets.Add(o);
        internal static IEnumerable<Object> LiveAssets(Type t) => s_assets.Where(a => a && t.IsInstanceOfType(a)).ToArray();
        internal static void AddFrameStartAction(Action a) => s_frameStartActions.Add(a);
        internal static void RemoveFrameStartAction(Action a) => s_frameStartActions.Remove(a);
        static void Compact()
        {
            if (s_objectsDirty) { s_objects.RemoveAll(g => g.m_destroyed); s_objectsDirty = false; }
            if (s_behavioursDirty) { s_behaviours.RemoveAll(b => b.m_destroyed); s_behavioursDirty = false; }
            s_coroutines.RemoveAll(c => c.m_done);
            s_invokes.RemoveAll(i => i.Dead);
            s_assets.RemoveAll(a => a.m_destroyed);
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object obj, float delay)
        {
            if (delay > 0f) { s_delayedDestroy.Add((obj, Time.s_time + delay)); return; }
            if (obj.m_destroyQueued) return;
            obj.m_destroyQueued = true;
            s_destroyQueue.Add(obj);
        }
        static void ProcessDestroyQueue()
        {
            while (s_destroyQueue.Count > 0)
            {
                var list = s_destroyQueue.ToArray();
                s_destroyQueue.Clear();
                foreach (var o in list) if (!o.m_destroyed) o.DestroyNow();
            }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            s_coroutines.Add(c);
            c.Step();
            return c;
        }
        internal static void StopCoroutinesOf(MonoBehaviour owner)
        {
            foreach (var c in s_coroutines.ToArray())
                if (c.m_owner == (object)owner && !c.m_done) c.Stop();
        }
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in s_coroutines.ToArray())
            {
                if (c.m_done) continue;
                var o = c.m_owner;
                if (o.m_destroyed || o.m_gameObject == null || !o.m_gameObject.activeInHierarchy) { c.Stop(); continue; }
                if (c.Ready(endOfFrame)) c.Step();
            }
        }

        // ---- invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            s_invokes.Add(new InvokeEntry { Owner = owner, Method = method, Time = Time.s_time + Math.Max(0f, delay), Repeat = repeat, Frame = Frame });
        }
        internal static void CancelInvokes(MonoBehaviour owner)
        {
            foreach (var i in s_invokes) if (i.Owner == (object)owner) i.Dead = true;
        }
        static void RunInvokes()
        {
            foreach (var i in s_invokes.ToArray())
            {
                if (i.Dead) continue;
                if (i.Owner.m_destroyed) { i.Dead = true; continue; }
                if (i.Frame >= Frame || Time.s_time + 1e-6 < i.Time) continue;
                if (i.Repeat > 0f) i.Time += i.Repeat; else i.Dead = true;
                var m = MessageCache.FindMethod(i.Owner.GetType(), i.Method, 0);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + i.Owner.GetType().Name + "." + i.Method + " couldn't be called."); i.Dead = true; continue; }
                MessageCache.Call(i.Owner, m);
            }
        }

        // ---- errors ----
        internal static void ReportException(Exception e)
        {
            if (ThrowExceptions) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();
            Exceptions.Add(e);
            Debug.LogException(e);
        }
    }
}

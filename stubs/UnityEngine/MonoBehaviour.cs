// Stand-in for the Unity engine (UnityEngine): MonoBehaviour with Unity's messages found by reflection, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        MessageCache.Messages m_msgs;
        internal MessageCache.Messages Msgs => m_msgs ??= MessageCache.For(GetType());

        internal override void HookAwake() => MessageCache.Call(this, Msgs.Awake);
        internal override void HookOnEnable() => MessageCache.Call(this, Msgs.OnEnable);
        internal override void HookOnDisable() => MessageCache.Call(this, Msgs.OnDisable);
        internal override void HookOnDestroy() => MessageCache.Call(this, Msgs.OnDestroy);
        internal override void HookUpdate() => MessageCache.Call(this, Msgs.Update);
        internal override void HookLateUpdate() => MessageCache.Call(this, Msgs.LateUpdate);
        internal override void HookFixedUpdate() => MessageCache.Call(this, Msgs.FixedUpdate);
        internal override void HookStart()
        {
            var r = MessageCache.Call(this, Msgs.Start);
            if (r is IEnumerator e) StartCoroutine(e);
        }
        internal override void HookDeactivated() => FrameLoop.StopCoroutinesOf(this);
        internal override void HookDestroyed() { FrameLoop.StopCoroutinesOf(this); FrameLoop.CancelInvokes(this); }

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutineNamed(routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = MessageCache.FindMethod(GetType(), methodName, value == null ? 0 : 1) ?? MessageCache.FindMethod(GetType(), methodName, -1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var args = m.GetParameters().Length == 0 ? null : new[] { value };
            object r;
            try { r = m.Invoke(this, args); }
            catch (TargetInvocationException e) { FrameLoop.ReportException(e.InnerException); return null; }
            return r is IEnumerator e2 ? StartCoroutineNamed(e2, methodName) : null;
        }
        Coroutine StartCoroutineNamed(IEnumerator routine, string name)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_destroyed || m_gameObject == null || !m_gameObject.activeInHierarchy)
            {
                // The quoted name is the coroutine's method name, and it is empty for the
                // IEnumerator overload, whereas Unity's message quotes the game object's name.
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return FrameLoop.StartCoroutine(this, routine);
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopAllCoroutines() => FrameLoop.StopCoroutinesOf(this);

        // ---- Invoke ----
        public void Invoke(string methodName, float time) => FrameLoop.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            if (repeatRate <= 0.00001f && repeatRate != 0f) throw new UnityException("Invoke repeat rate has to be larger than 0.00001F)");
            FrameLoop.AddInvoke(this, methodName, time, repeatRate);
        }
    }

    /// <summary>Finds Unity's message methods by name (any access level, most-derived first).</summary>
    internal static class MessageCache
    {
        internal sealed class Messages
        {
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy,
                OnApplicationPause, OnApplicationQuit;
        }
        static readonly Dictionary<Type, Messages> s_cache = new Dictionary<Type, Messages>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();

        public static Messages For(Type t)
        {
            lock (s_cache)
            {
                if (s_cache.TryGetValue(t, out var m)) return m;
                m = new Messages
                {
                    Awake = FindMethod(t, "Awake", 0), OnEnable = FindMethod(t, "OnEnable", 0), Start = FindMethod(t, "Start", 0),
                    Update = FindMethod(t, "Update", 0), LateUpdate = FindMethod(t, "LateUpdate", 0), FixedUpdate = FindMethod(t, "FixedUpdate", 0),
                    OnDisable = FindMethod(t, "OnDisable", 0), OnDestroy = FindMethod(t, "OnDestroy", 0),
                    OnApplicationPause = FindMethod(t, "OnApplicationPause", 1),
                    OnApplicationQuit = FindMethod(t, "OnApplicationQuit", 0),
                };
                s_cache[t] = m;
                return m;
            }
        }

        /// <summary>paramCount -1 = any.</summary>
        public static MethodInfo FindMethod(Type t, string name, int paramCount)
        {
            lock (s_methods)
            {
                if (s_methods.TryGetValue((t, name, paramCount), out var cached)) return cached;
                MethodInfo found = null;
                for (var ty = t; ty != null && ty != typeof(MonoBehaviour) && ty != typeof(object); ty = ty.BaseType)
                {
                    foreach (var m in ty.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != name || m.IsGenericMethodDefinition) continue;
                        int n = m.GetParameters().Length;
                        if (paramCount >= 0 && n != paramCount) continue;
                        if (paramCount < 0 && n > 1) continue;
                        found = m; break;
                    }
                    if (found != null) break;
                }
                s_methods[(t, name, paramCount)] = found;
                return found;
            }
        }

        public static object Call(MonoBehaviour mb, MethodInfo m, params object[] args)
        {
            if (m == null) return null;
            try { return m.Invoke(mb, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { FrameLoop.ReportException(e.InnerException ?? e); return null; }
        }

        /// <summary>SendMessage: calls a method with no parameter or one parameter.</summary>
        public static bool Send(MonoBehaviour mb, string name, object value)
        {
            var m = value == null ? (FindMethod(mb.GetType(), name, 0) ?? FindMethod(mb.GetType(), name, 1)) : (FindMethod(mb.GetType(), name, 1) ?? FindMethod(mb.GetType(), name, 0));
            if (m == null) return false;
            Call(mb, m, value);
            return true;
        }
    }
}

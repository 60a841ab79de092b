// Stand-in for the Unity engine (UnityEngine.Events): UnityEvent and UnityAction with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal abstract int Count { get; }
        public int GetPersistentEventCount() => 0;
        public abstract void RemoveAllListeners();
        /// <summary>Instantiate copies only persistent (inspector) listeners, which don't exist headless: a fresh event.</summary>
        internal UnityEventBase CloneForInstantiate() => (UnityEventBase)Activator.CreateInstance(GetType());
        /// <summary>Number of runtime listeners (host/test inspection).</summary>
        public int ListenerCount => Count;
    }

    public abstract class UnityEventBase<TDelegate> : UnityEventBase where TDelegate : Delegate
    {
        readonly List<TDelegate> m_listeners = new List<TDelegate>();
        internal override int Count => m_listeners.Count;
        public void AddListener(TDelegate call) { if (call != null) m_listeners.Add(call); }
        public void RemoveListener(TDelegate call) { int i = m_listeners.LastIndexOf(call); if (i >= 0) m_listeners.RemoveAt(i); }
        public override void RemoveAllListeners() => m_listeners.Clear();
        internal void Each(Action<TDelegate> a)
        {
            foreach (var l in m_listeners.ToArray())
            {
                try { a(l); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    [Serializable] public class UnityEvent : UnityEventBase<UnityAction> { public void Invoke() => Each(l => l()); }
    [Serializable] public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>> { public void Invoke(T0 a) => Each(l => l(a)); }
    [Serializable] public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>> { public void Invoke(T0 a, T1 b) => Each(l => l(a, b)); }
    [Serializable] public class UnityEvent<T0, T1, T2> : UnityEventBase<UnityAction<T0, T1, T2>> { public void Invoke(T0 a, T1 b, T2 c) => Each(l => l(a, b, c)); }
    [Serializable] public class UnityEvent<T0, T1, T2, T3> : UnityEventBase<UnityAction<T0, T1, T2, T3>> { public void Invoke(T0 a, T1 b, T2 c, T3 d) => Each(l => l(a, b, c, d)); }
}

// Stand-in for the Unity engine (UnityEngine.Events): UnityEvent<T0> and UnityAction<T0> with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>Instantiate copies only persistent (inspector) listeners, which don't exist headless: a fresh event.</summary>
        internal UnityEventBase CloneForInstantiate() => (UnityEventBase)Activator.CreateInstance(GetType());
    }

    public abstract class UnityEventBase<TDelegate> : UnityEventBase where TDelegate : Delegate
    {
        readonly List<TDelegate> m_listeners = new List<TDelegate>();
        public void AddListener(TDelegate call) { if (call != null) m_listeners.Add(call); }
        /// <summary>Calls every listener; one that throws is logged and the rest still run (as Unity does).</summary>
        internal void Each(Action<TDelegate> a)
        {
            foreach (var l in m_listeners.ToArray())
            {
                try { a(l); }
                catch (Exception e) { FrameLoop.ReportException(e); }
            }
        }
    }

    [Serializable] public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>> { public void Invoke(T0 a) => Each(l => l(a)); }
}

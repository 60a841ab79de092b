// Stand-in for the Unity engine (UnityEngine): Component and Behaviour (enabled state and lifecycle bookkeeping).
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject?.transform;
        public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }
        internal override string GetNameInternal() => m_gameObject != null ? m_gameObject.name : "";
        internal override void SetNameInternal(string value) { if (m_gameObject != null) m_gameObject.name = value; }
        public bool CompareTag(string t) => m_gameObject.CompareTag(t);

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();

        internal override void DestroyNow()
        {
            if (m_destroyed) return;
            if (m_gameObject != null) m_gameObject.RemoveComponent(this);
            else m_destroyed = true;
        }
    }

    /// <summary>A component that can be enabled; drives Awake/OnEnable/OnDisable/OnDestroy via virtual hooks.</summary>
    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        internal bool m_awoken, m_started, m_enabledState;

        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (m_destroyed || m_gameObject == null) return;
                if (value && m_awoken && !m_enabledState && m_gameObject.activeInHierarchy) { m_enabledState = true; Safe(HookOnEnable); }
                else if (!value && m_enabledState) { m_enabledState = false; Safe(HookOnDisable); }
            }
        }
        public bool isActiveAndEnabled => m_enabledState && !m_destroyed;

        internal void ActivateInternal()
        {
            if (!m_awoken)
            {
                m_awoken = true;
                Safe(HookAwake);
                if (m_destroyed || !m_gameObject.activeInHierarchy) return;
            }
            if (m_enabled && !m_enabledState) { m_enabledState = true; Safe(HookOnEnable); }
        }
        internal void DeactivateInternal()
        {
            if (m_enabledState) { m_enabledState = false; Safe(HookOnDisable); }
            HookDeactivated();
        }
        internal void DestroyBehaviour(bool wasActive)
        {
            if (m_destroyed) return;
            if (m_enabledState) { m_enabledState = false; Safe(HookOnDisable); }
            HookDeactivated();
            if (m_awoken) Safe(HookOnDestroy);
            m_destroyed = true;
            HookDestroyed();
            FrameLoop.UnregisterBehaviour(this);
        }
        internal void Safe(Action a)
        {
            try { a(); }
            catch (Exception e) { FrameLoop.ReportException(e); }
        }

        internal virtual void HookAwake() { }
        internal virtual void HookOnEnable() { }
        internal virtual void HookOnDisable() { }
        internal virtual void HookOnDestroy() { }
        internal virtual void HookStart() { }
        internal virtual void HookUpdate() { }
        internal virtual void HookLateUpdate() { }
        internal virtual void HookFixedUpdate() { }
        /// <summary>GameObject deactivated or behaviour destroyed: coroutines stop.</summary>
        internal virtual void HookDeactivated() { }
        internal virtual void HookDestroyed() { }
    }
}

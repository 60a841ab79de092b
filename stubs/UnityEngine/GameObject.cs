// Stand-in for the Unity engine (UnityEngine): GameObject with components, activation and the Awake/OnEnable/OnDisable/OnDestroy flow.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_isAsset;           // prefab/asset: not in the scene, never awoken
        internal bool m_dontDestroyOnLoad;
        Transform m_transform;
        string m_tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asAsset, Type transformType = null)
        {
            this.name = name;
            m_isAsset = asAsset;
            m_transform = (Transform)Activator.CreateInstance(transformType ?? typeof(Transform), true);
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            if (!asAsset) FrameLoop.RegisterGameObject(this);
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        public string tag { get => m_tag; set => m_tag = value ?? "Untagged"; }
        /// <summary>
        /// Any int is stored here as is. Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is compared as is here, so a tag that is not defined just gives false. Unity
        /// reports an error when the tag is not defined.
        /// </summary>
        public bool CompareTag(string t) => m_tag == t;

        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy
        {
            get
            {
                if (m_isAsset || m_destroyed) return false;
                var p = m_transform.parent;
                return m_activeSelf && (p == null || p.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (m_destroyed || m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            bool now = activeInHierarchy;
            if (was != now) PropagateActive(this, now);
        }

        /// <summary>Calls Awake/OnEnable or OnDisable down the hierarchy whose activeInHierarchy changed.</summary>
        internal static void PropagateActive(GameObject go, bool nowActive)
        {
            foreach (var c in go.m_components.ToArray())
            {
                if (!(c is Behaviour b) || b.m_destroyed) continue;
                if (nowActive)
                {
                    if (!go.activeInHierarchy) return; // deactivated again by a callback
                    b.ActivateInternal();
                }
                else b.DeactivateInternal();
            }
            foreach (var child in go.m_transform.m_children.ToArray())
                if (child && child.gameObject.m_activeSelf && child.gameObject.activeInHierarchy == nowActive) PropagateActive(child.gameObject, nowActive);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException("AddComponent: " + type + " is not a concrete Component type");
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(m_transform)) return m_transform;
                return m_transform; // a GameObject has exactly one transform
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 is Type t && GetComponent(t) == null && !t.IsAbstract) AddComponent(t);
            var comp = (Component)Activator.CreateInstance(type, true);
            comp.m_gameObject = this;
            m_components.Add(comp);
            if (comp is Behaviour b)
            {
                FrameLoop.RegisterBehaviour(b);
                if (activeInHierarchy) b.ActivateInternal();
            }
            return comp;
        }
        /// <summary>Attaches an already-made component (used by Instantiate).</summary>
        internal void AttachRaw(Component c) { c.m_gameObject = this; m_components.Add(c); if (c is Behaviour b) FrameLoop.RegisterBehaviour(b); }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => m_components.Where(c => !c.m_destroyed && type.IsInstanceOfType(c)).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy && !m_isAsset) return null;
            var c = GetComponent(type);
            if (c != null) return c;
            foreach (var ch in m_transform.m_children)
            {
                if (!ch || (!includeInactive && !ch.gameObject.m_activeSelf)) continue;
                var r = ch.gameObject.GetComponentInChildren(type, includeInactive);
                if (r != null) return r;
            }
            return null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            CollectInChildren(type, includeInactive, list);
            return list.ToArray();
        }
        void CollectInChildren(Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !m_activeSelf) return;
            foreach (var c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) list.Add(c);
            foreach (var ch in m_transform.m_children) if (ch) ch.gameObject.CollectInChildren(type, includeInactive, list);
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component GetComponentInParent(Type type, bool includeInactive = false)
        {
            for (var t = m_transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy && !m_isAsset) continue;
                var c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        // ---- messages ----
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (var c in m_components.ToArray())
                if (c is MonoBehaviour mb && mb) any |= MessageCache.Send(mb, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // ---- finding ----

        // ---- destruction ----
        internal override void DestroyNow()
        {
            if (m_destroyed) return;
            bool wasActive = activeInHierarchy;
            foreach (var ch in m_transform.m_children.ToArray()) if (ch) ch.gameObject.DestroyNow();
            foreach (var c in m_components.ToArray().Reverse())
            {
                if (c is Behaviour b) b.DestroyBehaviour(wasActive);
                else if (c != m_transform) c.m_destroyed = true;
            }
            var p = m_transform.parent;
            if (p != null) p.m_children.Remove(m_transform);
            m_transform.m_parent = null;
            m_transform.m_destroyed = true;
            m_destroyed = true;
            FrameLoop.UnregisterGameObject(this);
        }
        internal void RemoveComponent(Component c)
        {
            if (c == m_transform) { Debug.LogError("Can't destroy Transform component of " + name); return; }
            if (c is Behaviour b) b.DestroyBehaviour(activeInHierarchy);
            c.m_destroyed = true;
            m_components.Remove(c);
        }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}

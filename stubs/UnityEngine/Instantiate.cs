// Stand-in for the Unity engine (UnityEngine): Instantiate's cloning of GameObject hierarchies, components and assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Clones like Unity's Instantiate: each component is a new instance whose serialized fields (public or
    /// [SerializeField]; all fields of stand-in types except [NonSerialized] ones) are copied from the original,
    /// lists/arrays/[Serializable] classes deep-copied, and references into the cloned hierarchy remapped to the clones.
    /// </summary>
    internal static class Cloner
    {
        static readonly Assembly s_stubs = typeof(Cloner).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        public static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var a = original.CloneAsset();
                FrameLoop.RegisterAsset(a);
                return a;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CloneTree(srcGo, map);
            root.name = srcGo.name + "(Clone)";
            foreach (var kv in map.ToArray())
                if (kv.Value is Component c && !(c is Transform)) CopyFields(kv.Key, c, map);
            var t = root.transform;
            if (parent != null) t.SetParentSilently(parent, worldStays);
            if (pos.HasValue) t.position = pos.Value;
            if (rot.HasValue) t.rotation = rot.Value;
            if (root.activeInHierarchy) GameObject.PropagateActive(root, true);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, false, src.transform.GetType());
            go.m_activeSelf = src.m_activeSelf;
            go.tag = src.tag; go.layer = src.layer;
            map[src] = go;
            var st = src.transform; var dt = go.transform;
            dt.m_localPosition = st.m_localPosition; dt.m_localRotation = st.m_localRotation; dt.m_localScale = st.m_localScale;
            map[st] = dt;
            CopyFields(st, dt, map, true);
            foreach (var c in src.m_components)
            {
                if (c == st || c.m_destroyed) continue;
                Component n;
                try { n = (Component)Activator.CreateInstance(c.GetType(), true); }
                catch { n = (Component)RuntimeHelpers.GetUninitializedObject(c.GetType()); }
                if (c is Behaviour b) ((Behaviour)n).m_enabled = b.m_enabled;
                map[c] = n;
                go.AttachRaw(n);
            }
            foreach (var ch in st.m_children)
            {
                if (!ch) continue;
                var cg = CloneTree(ch.gameObject, map);
                cg.transform.m_parent = dt;
                dt.m_children.Add(cg.transform);
            }
            return go;
        }

        static FieldInfo[] FieldsOf(Type t)
        {
            lock (s_fields)
            {
                if (s_fields.TryGetValue(t, out var f)) return f;
                var list = new List<FieldInfo>();
                for (var ty = t; ty != null && ty != typeof(Object) && ty != typeof(object); ty = ty.BaseType)
                {
                    if (ty == typeof(Component) || ty == typeof(Behaviour) || ty == typeof(MonoBehaviour) || ty == typeof(Transform)) break;
                    foreach (var fi in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (fi.IsNotSerialized) continue;
                        bool stub = fi.DeclaringType.Assembly == s_stubs;
                        if (!stub && (fi.IsInitOnly || !(fi.IsPublic || fi.IsDefined(typeof(SerializeField), false)))) continue;
                        list.Add(fi);
                    }
                }
                f = list.ToArray();
                s_fields[t] = f;
                return f;
            }
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, bool transformOnly = false)
        {
            foreach (var fi in FieldsOf(src.GetType()))
                fi.SetValue(dst, CopyValue(fi.GetValue(src), map, 0));
        }

        static object CopyCollection(object v, Type t)
        {
            var args = t.GetGenericArguments();
            var src = t.GetGenericTypeDefinition() == typeof(HashSet<>) ? typeof(IEnumerable<>).MakeGenericType(args) : typeof(IDictionary<,>).MakeGenericType(args);
            var cmp = typeof(IEqualityComparer<>).MakeGenericType(args[0]);
            var ctor = t.GetConstructor(new[] { src, cmp });
            return ctor.Invoke(new[] { v, t.GetProperty("Comparer").GetValue(v) });
        }

        /// <summary>Copies a serialized value: objects remapped, collections and [Serializable] classes deep-copied.</summary>
        internal static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object uo) return map != null && map.TryGetValue(uo, out var m) ? m : uo;
            var t = v.GetType();
            // Delegates are passed through unchanged, so a clone shares the original's delegate,
            // which can still target the original object. Unity does not serialize delegate
            // fields, so its clones keep the field's initial value.
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate || depth > 10) return v;
            if (map != null && map.TryGetValue(v, out var seen)) return seen;
            if (v is Array arr)
            {
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                if (map != null) map[v] = na;
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                if (map != null) map[v] = nl;
                foreach (var e in (IList)v) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            if (t.IsValueType)
            {
                if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != s_stubs && !t.IsPrimitive)
                {
                    object boxed = v; // copy nested references
                    foreach (var fi in FieldsOf(t)) fi.SetValue(boxed, CopyValue(fi.GetValue(v), map, depth + 1));
                    return boxed;
                }
                return v;
            }
            if (v is Events.UnityEventBase ev) return ev.CloneForInstantiate();
            // Unity does not serialize Dictionary or HashSet fields, so a Unity clone gets the
            // field's initial value. This stub instead gives the clone a copy of the original's
            // contents, made with the same comparer.
            if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(Dictionary<,>) || t.GetGenericTypeDefinition() == typeof(HashSet<>)))
                return CopyCollection(v, t); // stand-in state: a copy, not shared with the original
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return v;
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.IsClass && !typeof(IDictionary).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t))
            {
                object copy;
                try { copy = Activator.CreateInstance(t, true); } catch { copy = RuntimeHelpers.GetUninitializedObject(t); }
                if (map != null) map[v] = copy;
                foreach (var fi in FieldsOf(t)) fi.SetValue(copy, CopyValue(fi.GetValue(v), map, depth + 1));
                return copy;
            }
            return v;
        }
    }
}

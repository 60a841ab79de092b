// Stand-in for the Unity engine (UnityEngine): what a scene's saved wiring provides — blank placeholder objects for inspector references the host doesn't set itself.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// In Unity a scene file fills a component's inspector references. Headless, the host sets the ones that matter and
    /// calls FillReferences for the rest: each null public or [SerializeField] field of a Component or GameObject type gets
    /// a new child GameObject named after the field (with that component added); null arrays/lists of such types become
    /// empty. Recurses <c>depth</c> levels into the placeholders' own fields.
    /// </summary>
    public static class SceneWiring
    {
        static readonly Dictionary<Type, Type> s_concrete = new Dictionary<Type, Type>
        {
            // base types that Unity can't add as such
            { typeof(Renderer), typeof(SpriteRenderer) }, { typeof(Collider), typeof(BoxCollider) }, { typeof(Collider2D), typeof(BoxCollider2D) },
            { typeof(Component), typeof(Transform) },
        };

        /// <summary>Number of placeholders made since the last Reset (diagnostics).</summary>
        public static int PlaceholdersCreated { get; private set; }

        public static void FillReferences(Component c, int depth = 2, Func<FieldInfo, bool> filter = null)
        {
            if (c == null || depth < 0) return;
            foreach (var f in Fields(c.GetType()))
            {
                if (filter != null && !filter(f)) continue;
                var ft = f.FieldType;
                var cur = f.GetValue(c);
                if (ft.IsArray && IsRefType(ft.GetElementType()))
                {
                    if (cur == null) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    continue;
                }
                if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && IsRefType(ft.GetGenericArguments()[0]))
                {
                    if (cur == null) f.SetValue(c, Activator.CreateInstance(ft));
                    continue;
                }
                if (!IsRefType(ft)) continue;
                if (cur is Object o && o) continue;
                var made = MakePlaceholder(c.transform, f.Name, ft, depth - 1, filter);
                if (made != null) f.SetValue(c, made);
            }
        }

        static bool IsRefType(Type t) => t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);

        static Object MakePlaceholder(Transform parent, string name, Type t, int depth, Func<FieldInfo, bool> filter)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.SetParent(parent, false);
            PlaceholdersCreated++;
            Object result = go;
            if (t != typeof(GameObject))
            {
                var ct = Concrete(t);
                if (ct == null) { Object.DestroyImmediate(go); return null; }
                var comp = typeof(Transform).IsAssignableFrom(ct) ? go.transform : go.AddComponent(ct);
                if (!t.IsInstanceOfType(comp)) { Object.DestroyImmediate(go); return null; }
                if (depth >= 0) FillReferences(comp, depth, filter);
                result = comp;
            }
            go.SetActive(true);
            return result;
        }

        static Type Concrete(Type t)
        {
            if (s_concrete.TryGetValue(t, out var c)) return c;
            if (!t.IsAbstract && !t.IsInterface) return t;
            lock (s_concrete)
            {
                c = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } })
                    .Where(x => t.IsAssignableFrom(x) && !x.IsAbstract && !x.IsGenericTypeDefinition && x.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    .OrderBy(x => x.BaseType == t ? 0 : 1).ThenBy(x => x.FullName, StringComparer.Ordinal).FirstOrDefault();
                s_concrete[t] = c;
                return c;
            }
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (var ty = t; ty != null && ty != typeof(MonoBehaviour) && ty != typeof(Behaviour) && ty != typeof(Component); ty = ty.BaseType)
                foreach (var f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(HideInInspector), false))
                        yield return f;
        }

        internal static void ResetState() => PlaceholdersCreated = 0;
    }
}

// Stand-in for the Unity engine (UnityEngine): renderers, materials, shaders, textures, sprites and meshes — inert, keeping the state set on them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_materials = new Material[0];
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        /// <summary>Size of what is drawn in local space; defaults to a unit square (mesh/sprite renderers override).</summary>
        public virtual Bounds localBounds { get => m_localBounds ?? new Bounds(Vector3.zero, new Vector3(1, 1, 0)); set => m_localBounds = value; }
        Bounds? m_localBounds;
        /// <summary>World-space box of localBounds through the transform (axis-aligned).</summary>
        public Bounds bounds
        {
            get
            {
                var lb = localBounds; var t = transform;
                var b = new Bounds(t.TransformPoint(lb.center), Vector3.zero);
                var e = lb.extents;
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(t.TransformPoint(lb.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return b;
            }
        }

        /// <summary>Instance material (cloned from the shared one on first access, like Unity).</summary>
        public Material material
        {
            get
            {
                if (m_materials.Length == 0) m_materials = new[] { new Material(Shader.Find("Sprites/Default")) };
                if (!m_ownsFirst) { m_materials[0] = new Material(m_materials[0]); m_ownsFirst = true; }
                return m_materials[0];
            }
            set { sharedMaterial = value; }
        }
        [NonSerialized] bool m_ownsFirst;
        public Material sharedMaterial
        {
            get => m_materials.Length > 0 ? m_materials[0] : null;
            set { if (m_materials.Length == 0) m_materials = new Material[1]; m_materials[0] = value; m_ownsFirst = false; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public override Bounds localBounds
        {
            get => sprite != null ? sprite.bounds : base.localBounds;
            set => base.localBounds = value;
        }
    }

    public class MeshRenderer : Renderer
    {
        public override Bounds localBounds
        {
            get { var mf = GetComponent<MeshFilter>(); return mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : base.localBounds; }
            set => base.localBounds = value;
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>Copies the shared mesh's current data (no skinning deformation is simulated).</summary>
        public void BakeMesh(Mesh mesh)
        {
            if (mesh == null) return;
            if (sharedMesh == null) { mesh.Clear(); return; }
            mesh.CopyFrom(sharedMesh);
        }
    }

    public class MeshFilter : Component
    {
        Mesh m_mesh;
        public Mesh sharedMesh { get => m_mesh; set => m_mesh = value; }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
        Shader(string name) { this.name = name; }
        /// <summary>Any name gives a shader (there are no missing shaders headless).</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            if (!s_shaders.TryGetValue(name, out var s)) s_shaders[name] = s = new Shader(name);
            return s;
        }
    }

    public class Material : Object
    {
        Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        Dictionary<string, float> m_floats = new Dictionary<string, float>();
        Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> m_scales = new Dictionary<string, Vector2>();
        int m_renderQueue = -1;

        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? "Material"; }
        public Material(Material source)
        {
            CopyPropertiesFromMaterial(source);
            shader = source.shader; name = source.name; m_renderQueue = source.m_renderQueue;
        }
        public Shader shader { get; set; }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }

        public void SetColor(string n, Color c) => m_colors[n] = c;
        public Color GetColor(string n) => m_colors.TryGetValue(n, out var c) ? c : (n == "_Color" ? Color.white : Color.clear);
        public void SetTextureOffset(string n, Vector2 v) => m_offsets[n] = v;
        public Vector2 GetTextureOffset(string n) => m_offsets.TryGetValue(n, out var v) ? v : Vector2.zero;
        public void CopyPropertiesFromMaterial(Material m)
        {
            m_colors = new Dictionary<string, Color>(m.m_colors); m_floats = new Dictionary<string, float>(m.m_floats);
            m_textures = new Dictionary<string, Texture>(m.m_textures);
            m_offsets = new Dictionary<string, Vector2>(m.m_offsets); m_scales = new Dictionary<string, Vector2>(m.m_scales);
        }
        internal override Object CloneAsset() { var c = new Material(this) { name = name + "(Clone)" }; return c; }
    }

    public class Texture : Object
    {
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0);
                var center = new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0);
                return new Bounds(center, size);
            }
        }
    }

    public sealed class Mesh : Object
    {
        Vector3[] m_vertices = new Vector3[0];
        public Vector3[] vertices { get => (Vector3[])m_vertices.Clone(); set => m_vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Color[] colors { get; set; } = new Color[0];
        public Bounds bounds { get; set; }

        public void Clear()
        {
            m_vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; normals = new Vector3[0]; colors = new Color[0]; bounds = default;
        }
        internal void CopyFrom(Mesh m)
        {
            vertices = m.m_vertices; triangles = (int[])m.triangles.Clone(); uv = (Vector2[])m.uv.Clone();
            normals = (Vector3[])m.normals.Clone(); colors = (Color[])m.colors.Clone(); bounds = m.bounds;
        }
        internal override Object CloneAsset() { var c = new Mesh(); c.CopyFrom(this); c.name = name + "(Clone)"; return c; }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    /// <summary>Editor gizmos: nothing is drawn headless; calls are accepted and the colour/matrix kept.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}

namespace UnityEngine.Rendering
{
}

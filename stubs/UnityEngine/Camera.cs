// Stand-in for the Unity engine (UnityEngine): Camera with real orthographic/perspective screen-viewport-world conversions, LayerMask, GeometryUtility.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float? m_aspect;
        /// <summary>
        /// Cameras start orthographic here, while a Camera added in Unity starts with a perspective
        /// projection.
        /// </summary>
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

        public Rect pixelRect
        {
            get { var r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); }
            set => rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height);
        }
        public float aspect
        {
            get => m_aspect ?? (pixelRect.height > 0 ? pixelRect.width / pixelRect.height : 1f);
            set => m_aspect = value;
        }

        /// <summary>The first enabled active camera tagged "MainCamera".</summary>
        public static Camera main => allCameras.FirstOrDefault(c => c.CompareTag("MainCamera"));
        public static Camera[] allCameras => FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled || (c.enabled && c.gameObject.activeInHierarchy)).ToArray();

        // camera space: x right, y up, z forward (distance)
        Vector3 ViewportToLocal(Vector3 v)
        {
            float hh = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5) * v.z;
            return new Vector3((v.x - 0.5f) * 2f * hh * aspect, (v.y - 0.5f) * 2f * hh, v.z);
        }
        Vector3 LocalToViewport(Vector3 l)
        {
            float hh = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5) * l.z;
            if (hh == 0f) hh = 1e-6f;
            return new Vector3(l.x / (2f * hh * aspect) + 0.5f, l.y / (2f * hh) + 0.5f, l.z);
        }
        Vector3 LocalToWorld(Vector3 l) => transform.position + transform.rotation * l;
        Vector3 WorldToLocal(Vector3 w) => Quaternion.Inverse(transform.rotation) * (w - transform.position);

        public Vector3 ViewportToWorldPoint(Vector3 v) => LocalToWorld(ViewportToLocal(v));
        public Vector3 WorldToViewportPoint(Vector3 w) => LocalToViewport(WorldToLocal(w));
        public Vector3 ScreenToViewportPoint(Vector3 s) { var r = pixelRect; return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z); }
        public Vector3 ViewportToScreenPoint(Vector3 v) { var r = pixelRect; return new Vector3(v.x * r.width + r.x, v.y * r.height + r.y, v.z); }
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
        public Vector3 WorldToScreenPoint(Vector3 w) => ViewportToScreenPoint(WorldToViewportPoint(w));
        public Ray ViewportPointToRay(Vector3 v)
        {
            if (orthographic) return new Ray(ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane)), transform.forward);
            var p = ViewportToWorldPoint(new Vector3(v.x, v.y, 1f));
            return new Ray(transform.position, p - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(ScreenToViewportPoint(s));
    }

    [Serializable]
    public struct LayerMask
    {
        int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };
    }

    public static class GeometryUtility
    {
        /// <summary>Left, right, bottom, top, near, far planes (normals pointing inward).</summary>
        public static Plane[] CalculateFrustumPlanes(Camera cam)
        {
            var t = cam.transform;
            Vector3 f = t.forward, r = t.right, u = t.up, p = t.position;
            if (cam.orthographic)
            {
                float h = cam.orthographicSize, w = h * cam.aspect;
                return new[]
                {
                    new Plane(r, p - r * w), new Plane(-r, p + r * w), new Plane(u, p - u * h), new Plane(-u, p + u * h),
                    new Plane(f, p + f * cam.nearClipPlane), new Plane(-f, p + f * cam.farClipPlane),
                };
            }
            Vector3 c00 = cam.ViewportToWorldPoint(new Vector3(0, 0, 1)), c11 = cam.ViewportToWorldPoint(new Vector3(1, 1, 1));
            Vector3 c01 = cam.ViewportToWorldPoint(new Vector3(0, 1, 1)), c10 = cam.ViewportToWorldPoint(new Vector3(1, 0, 1));
            Plane Through(Vector3 a, Vector3 b) { var n = Vector3.Cross(a - p, b - p).normalized; return new Plane(n, p); }
            return new[]
            {
                Through(c00, c01), Through(c11, c10), Through(c10, c00), Through(c01, c11),
                new Plane(f, p + f * cam.nearClipPlane), new Plane(-f, p + f * cam.farClipPlane),
            };
        }
        public static bool TestPlanesAABB(Plane[] planes, Bounds b)
        {
            foreach (var pl in planes)
            {
                var n = pl.normal;
                var pos = new Vector3(n.x >= 0 ? b.max.x : b.min.x, n.y >= 0 ? b.max.y : b.min.y, n.z >= 0 ? b.max.z : b.min.z);
                if (pl.GetDistanceToPoint(pos) < 0) return false;
            }
            return true;
        }
    }
}

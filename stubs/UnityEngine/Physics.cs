// Stand-in for the Unity engine (UnityEngine): colliders, rigidbodies and ray/overlap queries over the colliders in the scene (no dynamics).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    // ---------------- 3D ----------------
    public class Collider : Component
    {
        bool m_enabled = true;
        public bool enabled { get => m_enabled; set => m_enabled = value; }
        public bool isTrigger { get; set; }
        internal bool Live => m_enabled && gameObject != null && gameObject.activeInHierarchy;
        /// <summary>Shape box in local space.</summary>
        internal virtual Bounds LocalBox => new Bounds(Vector3.zero, Vector3.zero);
        /// <summary>Ray against this collider's shape (box in its local space; spheres exactly).</summary>
        public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!Live) return false;
            var t = transform;
            Vector3 o = t.InverseTransformPoint(ray.origin), d = t.InverseTransformDirection(ray.direction);
            var ls = t.lossyScale;
            d = new Vector3(d.x / (ls.x == 0 ? 1 : ls.x), d.y / (ls.y == 0 ? 1 : ls.y), d.z / (ls.z == 0 ? 1 : ls.z));
            var box = LocalBox;
            var lr = new Ray(o, d);
            if (!box.IntersectRay(lr, out float ld)) return false;
            var localPoint = lr.GetPoint(ld);
            var p = t.TransformPoint(localPoint);
            float dist = Vector3.Distance(ray.origin, p);
            if (dist > maxDistance) return false;
            // The normal is the reversed ray direction, not the surface normal that Unity reports
            // at the hit point.
            hitInfo = new RaycastHit { point = p, distance = dist, collider = this, normal = -ray.direction };
            return true;
        }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds LocalBox => new Bounds(center, size);
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public static bool queriesHitTriggers { get; set; } = true;

        static IEnumerable<RaycastHit> Hits(Ray ray, float maxDistance, int mask, QueryTriggerInteraction q)
        {
            var list = new List<RaycastHit>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.Live || (mask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && (q == QueryTriggerInteraction.Ignore || (q == QueryTriggerInteraction.UseGlobal && !queriesHitTriggers))) continue;
                if (c.Raycast(ray, out var h, maxDistance)) list.Add(h);
            }
            return list.OrderBy(h => h.distance);
        }
        public static bool Raycast(Ray ray, float maxDistance, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Hits(ray, maxDistance, layerMask, q).Any();
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var h = Hits(ray, maxDistance, layerMask, q).ToList();
            hitInfo = h.Count > 0 ? h[0] : default;
            return h.Count > 0;
        }
    }

    // ---------------- 2D ----------------
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal bool Live => enabled && gameObject != null && gameObject.activeInHierarchy && !m_destroyed;
        internal Vector2 WorldCenter => transform.TransformPoint(offset);
        /// <summary>True when the world point lies inside the shape.</summary>
        public virtual bool OverlapPoint(Vector2 point) => false;
        /// <summary>
        /// The base OverlapPoint is always false, so a Collider2D other than a box or circle is
        /// never found by point, circle or trigger checks; Unity tests every collider shape.
        /// </summary>
        internal virtual bool OverlapCircle(Vector2 c, float r) => OverlapPoint(c);
        internal virtual Bounds LocalBox => new Bounds(offset, Vector3.zero);
        public Bounds bounds
        {
            get
            {
                var lb = LocalBox; var t = transform; var e = lb.extents;
                var b = new Bounds(t.TransformPoint(lb.center), Vector3.zero);
                for (int i = 0; i < 4; i++) b.Encapsulate(t.TransformPoint(lb.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, 0)));
                return b;
            }
        }
    }
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Bounds LocalBox => new Bounds(offset, size);
        public override bool OverlapPoint(Vector2 p)
        {
            if (!Live) return false;
            Vector2 l = transform.InverseTransformPoint(new Vector3(p.x, p.y, transform.position.z));
            return Math.Abs(l.x - offset.x) <= size.x / 2f && Math.Abs(l.y - offset.y) <= size.y / 2f;
        }
        internal override bool OverlapCircle(Vector2 c, float r)
        {
            // The circle is tested against the world-axis box that encloses the collider, so a
            // rotated box acts as its larger axis-aligned bounds, whereas Unity tests the rotated
            // shape.
            var b = bounds;
            var q = new Vector2(Mathf.Clamp(c.x, b.min.x, b.max.x), Mathf.Clamp(c.y, b.min.y, b.max.y));
            return (q - c).sqrMagnitude <= r * r;
        }
    }
    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal float WorldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
        internal override Bounds LocalBox => new Bounds(offset, new Vector3(radius * 2, radius * 2, 0));
        public override bool OverlapPoint(Vector2 p) => Live && (p - WorldCenter).sqrMagnitude <= WorldRadius * WorldRadius;
        internal override bool OverlapCircle(Vector2 c, float r) { float rr = r + WorldRadius; return (c - WorldCenter).sqrMagnitude <= rr * rr; }
    }
    /// <summary>
    /// This stub has none of Unity's Rigidbody2D members and moves nothing. Only its presence on a
    /// collider or one of the collider's parents is used, as the trigger rule in Step.
    /// </summary>
    public class Rigidbody2D : Component
    {
    }

    /// <summary>2D queries over the colliders present; trigger enter/stay/exit messages between overlapping colliders (one needs a Rigidbody2D).</summary>
    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        public static bool queriesHitTriggers { get; set; } = true;

        static IEnumerable<Collider2D> Candidates(int mask, float minDepth, float maxDepth) =>
            Object.FindObjectsOfType<Collider2D>().Where(c => c.Live && (mask & (1 << c.gameObject.layer)) != 0
                && (!c.isTrigger || queriesHitTriggers) && c.transform.position.z >= minDepth && c.transform.position.z <= maxDepth);

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) =>
            Candidates(layerMask, minDepth, maxDepth).OrderBy(c => c.transform.position.z).FirstOrDefault(c => c.OverlapPoint(point));
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) =>
            Candidates(layerMask, minDepth, maxDepth).Where(c => c.OverlapCircle(point, radius)).ToArray();
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            int n = 0;
            foreach (var c in Candidates(layerMask, minDepth, maxDepth))
            {
                if (n >= results.Length) break;
                if (c.OverlapCircle(point, radius)) results[n++] = c;
            }
            return n;
        }
        internal static bool Overlaps(Collider2D a, Collider2D b)
        {
            if (!a.Live || !b.Live) return false;
            if (a is CircleCollider2D ca) return b.OverlapCircle(ca.WorldCenter, ca.WorldRadius);
            if (b is CircleCollider2D cb) return a.OverlapCircle(cb.WorldCenter, cb.WorldRadius);
            return a.bounds.Intersects(b.bounds) || IntersectsXY(a.bounds, b.bounds);
        }
        static bool IntersectsXY(Bounds a, Bounds b) => a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;

        static readonly HashSet<(Collider2D, Collider2D)> s_touching = new HashSet<(Collider2D, Collider2D)>();
        /// <summary>Called by the frame loop before Update: sends OnTriggerEnter2D/Stay2D/Exit2D.</summary>
        internal static void Step()
        {
            var all = Object.FindObjectsOfType<Collider2D>().Where(c => c.Live).ToArray();
            if (all.Length < 2 && s_touching.Count == 0) return;
            var now = new HashSet<(Collider2D, Collider2D)>();
            var rbs = all.Select(c => c.attachedRigidbody).ToArray();
            var boxes = all.Select(c => c.bounds).ToArray();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    var a = all[i]; var b = all[j];
                    if (!(a.isTrigger || b.isTrigger) || rbs[i] == null && rbs[j] == null) continue;
                    if (rbs[i] != null && rbs[i] == rbs[j]) continue;
                    if (!IntersectsXY(boxes[i], boxes[j]) || !Overlaps(a, b)) continue;
                    now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }
            foreach (var p in now)
                Send(p, s_touching.Contains(p) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach (var p in s_touching.ToArray())
                if (!now.Contains(p)) Send(p, "OnTriggerExit2D");
            s_touching.Clear();
            foreach (var p in now) s_touching.Add(p);
        }
        static void Send((Collider2D a, Collider2D b) p, string msg)
        {
            if (p.a && p.a.gameObject.activeInHierarchy) p.a.gameObject.SendMessage(msg, p.b, SendMessageOptions.DontRequireReceiver);
            if (p.b && p.b.gameObject.activeInHierarchy) p.b.gameObject.SendMessage(msg, p.a, SendMessageOptions.DontRequireReceiver);
        }
        internal static void ResetState() => s_touching.Clear();
    }
}

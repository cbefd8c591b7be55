// Stand-in for the Unity engine (not here): 2D colliders and queries answered from collider bounds,
// trigger messages between overlapping colliders, and OnMouseDown/OnMouseUp on the collider under the mouse.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        protected virtual Vector2 LocalSize => Vector2.one;
        public Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                var size = LocalSize;
                return new Bounds(transform.TransformPoint(offset), new Vector3(System.Math.Abs(size.x * s.x), System.Math.Abs(size.y * s.y), 0));
            }
        }
        internal bool Active => enabled && gameObject.IsLive;
        /// <summary>
        /// Tests the point against the collider's axis-aligned bounds box, so a circle, capsule or
        /// polygon answers as its bounding rectangle; Unity tests the actual shape.
        /// </summary>
        public bool OverlapPoint(Vector2 p)
        {
            var b = bounds;
            return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y;
        }
        internal bool Overlaps(Collider2D o)
        {
            Bounds a = bounds, b = o.bounds;
            return a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        protected override Vector2 LocalSize => size;
    }
    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        /// <summary>
        /// The circle becomes a square of side 2 × radius for every query here, while Unity uses
        /// the true circle.
        /// </summary>
        protected override Vector2 LocalSize => new Vector2(radius * 2, radius * 2);
    }
    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(0.5f, 1);
        protected override Vector2 LocalSize => size;
    }
    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
        protected override Vector2 LocalSize => new Vector2(points.Max(p => p.x) - points.Min(p => p.x), points.Max(p => p.y) - points.Min(p => p.y));
    }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        public bool simulated { get; set; } = true;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider?.transform;
        public static implicit operator bool(RaycastHit2D h) => h.collider != null;
    }

    public static class Physics2D
    {
        static readonly HashSet<(Collider2D, Collider2D)> s_Touching = new HashSet<(Collider2D, Collider2D)>();
        static GameObject s_MouseTarget;

        static Physics2D()
        {
            PlayerLoop.s_OnReset += () => { s_Touching.Clear(); s_MouseTarget = null; };
        }

        static IEnumerable<Collider2D> All(int layerMask) =>
            GameObject.Scene.Where(g => g.IsLive && (layerMask & (1 << g.layer)) != 0).SelectMany(g => g.m_Components.OfType<Collider2D>()).Where(c => c.enabled && !c.m_Destroyed);

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = -5) => All(layerMask).Where(c => c.OverlapPoint(point)).OrderBy(c => c.transform.position.z).ToArray();
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = -5) => OverlapPointAll(point, layerMask).FirstOrDefault();
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -5) =>
            All(layerMask).Where(c => { var b = c.bounds; var q = new Vector2(Mathf.Clamp(point.x, b.min.x, b.max.x), Mathf.Clamp(point.y, b.min.y, b.max.y)); return Vector2.Distance(q, point) <= radius; }).ToArray();

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -5)
        {
            var hits = new List<RaycastHit2D>();
            var dir = direction.normalized;
            foreach (var c in All(layerMask))
            {
                var b = c.bounds;
                float t0 = 0, t1 = distance;
                if (!Slab(origin.x, dir.x, b.min.x, b.max.x, ref t0, ref t1) || !Slab(origin.y, dir.y, b.min.y, b.max.y, ref t0, ref t1)) continue;
                hits.Add(new RaycastHit2D { collider = c, distance = t0, point = origin + dir * t0 });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -5) =>
            RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();

        static bool Slab(float o, float d, float min, float max, ref float t0, ref float t1)
        {
            if (System.Math.Abs(d) < 1e-8f) return o >= min && o <= max;
            float a = (min - o) / d, b = (max - o) / d;
            if (a > b) (a, b) = (b, a);
            t0 = System.Math.Max(t0, a); t1 = System.Math.Min(t1, b);
            return t0 <= t1;
        }

        internal static void Simulate()
        {
            var cols = All(-1).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider2D a = cols[i], b = cols[j];
                    // Any two colliders on different game objects trigger once either one is a
                    // trigger, with or without a Rigidbody2D; Unity sends trigger messages only
                    // when at least one of them has a Rigidbody2D.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && a.Overlaps(b)) now.Add((a, b));
                }
            foreach (var p in now)
            {
                string msg = s_Touching.Contains(p) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                Send(p.Item1, msg, p.Item2); Send(p.Item2, msg, p.Item1);
            }
            foreach (var p in s_Touching.Where(p => !now.Contains(p)).ToList())
            {
                Send(p.Item1, "OnTriggerExit2D", p.Item2); Send(p.Item2, "OnTriggerExit2D", p.Item1);
            }
            s_Touching.Clear();
            s_Touching.UnionWith(now);

            var cam = Camera.main;
            if (cam == null) return;
            if (Input.GetMouseButtonDown(0))
            {
                s_MouseTarget = OverlapPoint(cam.ScreenToWorldPoint(Input.mousePosition), -1)?.gameObject;
                if (s_MouseTarget != null) s_MouseTarget.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
            }
            else if (Input.GetMouseButton(0) && s_MouseTarget != null && s_MouseTarget)
                s_MouseTarget.SendMessage("OnMouseDrag", SendMessageOptions.DontRequireReceiver);
            if (Input.GetMouseButtonUp(0) && s_MouseTarget != null)
            {
                if (s_MouseTarget) s_MouseTarget.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
                s_MouseTarget = null;
            }
        }

        static void Send(Collider2D to, string message, Collider2D other)
        {
            if (to && other && to.gameObject.IsLive) to.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
        }
    }
}

// Stand-in for the game engine's 2D physics: box colliders, raycasts, point queries, bodies that
// fall, stand on solid colliders and lose speed to friction there, the layer collision matrix, and
// trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents => size * 0.5f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
    }

    public struct ColliderDistance2D
    {
        public float distance { get; internal set; }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        internal abstract Bounds Local { get; }

        public Bounds bounds
        {
            get
            {
                // This is an axis-aligned box from position, lossy scale and offset with rotation
                // ignored. Every query here, raycasts included, tests these boxes, unlike Unity,
                // which uses the collider's true rotated shape.
                var l = Local;
                var s = transform.lossyScale;
                var size = Vector3.Scale(s, l.size);
                return new Bounds(transform.position + Vector3.Scale(s, l.center + (Vector3)offset), new Vector3(Math.Abs(size.x), Math.Abs(size.y)));
            }
        }

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        public ColliderDistance2D Distance(Collider2D collider)
        {
            Bounds a = bounds, b = collider.bounds;
            float dx = Math.Max(a.min.x - b.max.x, b.min.x - a.max.x), dy = Math.Max(a.min.y - b.max.y, b.min.y - a.max.y);
            float d = dx > 0 && dy > 0 ? (float)Math.Sqrt(dx * dx + dy * dy) : Math.Max(dx, dy);
            return new ColliderDistance2D { distance = d };
        }

        internal bool Live => enabled && !destroyed && gameObject.live;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override Bounds Local => new Bounds(Vector3.zero, size);
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];
        internal override Bounds Local
        {
            get
            {
                // A polygon acts as the box around its points, unlike Unity, which collides with
                // the polygon itself.
                if (points.Length == 0) return new Bounds();
                float x0 = points.Min(p => p.x), x1 = points.Max(p => p.x), y0 = points.Min(p => p.y), y1 = points.Max(p => p.y);
                return new Bounds(new Vector3((x0 + x1) / 2, (y0 + y1) / 2), new Vector3(x1 - x0, y1 - y0));
            }
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool isKinematic;
        public float gravityScale = 1;
        internal bool grounded;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider?.transform;
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public static implicit operator bool(RaycastHit2D h) => h.collider != null;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static bool queriesStartInColliders = true;
        static readonly List<Collider2D> colliders = new List<Collider2D>();
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static readonly int[] ignored = new int[32];

        /// <summary>The project's layer collision matrix: whether colliders of the two layers meet.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            ignored[layer1] = ignore ? ignored[layer1] | 1 << layer2 : ignored[layer1] & ~(1 << layer2);
            ignored[layer2] = ignore ? ignored[layer2] | 1 << layer1 : ignored[layer2] & ~(1 << layer1);
        }

        static bool Meet(Collider2D a, Collider2D b) => (ignored[a.gameObject.layer] & 1 << b.gameObject.layer) == 0;

        internal static void Add(Collider2D c) => colliders.Add(c);
        internal static void Clear() { colliders.Clear(); touching.Clear(); }
        static List<Collider2D> Live() { colliders.RemoveAll(c => c.destroyed); return colliders.Where(c => c.Live).ToList(); }

        static bool Inside(Bounds b, Vector2 p, float e) => p.x > b.min.x - e && p.x < b.max.x + e && p.y > b.min.y - e && p.y < b.max.y + e;
        static float Z(Collider2D c) => c.transform.position.z;

        /// <summary>The collider that holds a point, nearest the camera (smallest z, then the one made last).</summary>
        internal static Collider2D At(Vector2 p, int layerMask) =>
            Live().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && Inside(c.bounds, p, 1e-4f))
                .OrderBy(Z).ThenByDescending(c => c.made).FirstOrDefault();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            if (direction == Vector2.zero)
            {
                var c = queriesStartInColliders ? At(origin, layerMask) : null;
                return c == null ? default : new RaycastHit2D { collider = c, point = origin };
            }
            direction = direction / direction.magnitude;
            Collider2D best = null;
            float bestT = float.PositiveInfinity;
            foreach (var c in Live())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                var b = c.bounds;
                if (Inside(b, origin, -1e-4f))
                {
                    if (!queriesStartInColliders) continue;
                    if (0 < bestT || (0 == bestT && c.made > best.made)) { best = c; bestT = 0; }
                    continue;
                }
                float t0 = 0, t1 = distance;
                if (!Slab(origin.x, direction.x, b.min.x, b.max.x, ref t0, ref t1) || !Slab(origin.y, direction.y, b.min.y, b.max.y, ref t0, ref t1)) continue;
                if (t0 < bestT) { best = c; bestT = t0; }
            }
            return best == null ? default : new RaycastHit2D { collider = best, distance = bestT, point = origin + direction * bestT };
        }

        static bool Slab(float o, float d, float min, float max, ref float t0, ref float t1)
        {
            if (Math.Abs(d) < 1e-9f) return o >= min && o <= max;
            float a = (min - o) / d, b = (max - o) / d;
            if (a > b) (a, b) = (b, a);
            t0 = Math.Max(t0, a);
            t1 = Math.Min(t1, b);
            return t0 <= t1;
        }

        static bool Overlap(Bounds a, Bounds b) => a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y;

        /// <summary>
        /// One physics step: bodies fall, lose speed to friction where they stood and move, solid colliders push
        /// them out, triggers are told.
        /// </summary>
        internal static void Step()
        {
            float dt = Time.deltaTime;
            var live = Live();
            var body = live.ToDictionary(c => c, c => c.attachedRigidbody);
            foreach (var rb in Engine.LiveComponents<Rigidbody2D>())
            {
                // Kinematic bodies stay put here, velocity and all; in Unity a kinematic
                // Rigidbody2D still moves by its velocity, only without gravity.
                if (rb.isKinematic || dt == 0) continue;
                float vx = rb.grounded ? Math.Sign(rb.velocity.x) * Math.Max(0, Math.Abs(rb.velocity.x) - 0.4f * 9.81f * dt) : rb.velocity.x;
                rb.velocity = new Vector2(vx, rb.velocity.y - 9.81f * rb.gravityScale * dt);
                rb.grounded = false;
                rb.transform.position += (Vector3)(rb.velocity * dt);
                // Solid contacts are only pushed apart; no OnCollisionEnter2D or OnCollisionStay2D
                // is sent, as Unity would send.
                foreach (var a in live.Where(c => body[c] == rb && !c.isTrigger))
                    foreach (var b in live.Where(c => body[c] != rb && !c.isTrigger && Meet(a, c)))
                    {
                        Bounds x = a.bounds, y = b.bounds;
                        if (!Overlap(x, y)) continue;
                        float ox = Math.Min(x.max.x - y.min.x, y.max.x - x.min.x), oy = Math.Min(x.max.y - y.min.y, y.max.y - x.min.y);
                        if (ox < oy)
                        {
                            float s = x.center.x < y.center.x ? -1 : 1;
                            rb.transform.position += new Vector3(s * ox, 0);
                            if (rb.velocity.x * s < 0) rb.velocity = new Vector2(0, rb.velocity.y);
                        }
                        else
                        {
                            float s = x.center.y < y.center.y ? -1 : 1;
                            rb.transform.position += new Vector3(0, s * oy);
                            if (rb.velocity.y * s < 0) rb.velocity = new Vector2(rb.velocity.x, 0);
                            rb.grounded |= s > 0;
                        }
                    }
            }
            var now = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    if (!(a.isTrigger || b.isTrigger) || (body[a] == null && body[b] == null) || body[a] == body[b] || !Meet(a, b)) continue;
                    if (Overlap(a.bounds, b.bounds)) now.Add((a, b));
                }
            foreach (var (a, b) in now)
            {
                var message = touching.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                if (a.Live) a.gameObject.SendMessage(message, b);
                if (b.Live) b.gameObject.SendMessage(message, a);
            }
            // A pair that stops overlapping just drops out of touching; OnTriggerExit2D, which
            // Unity sends then, is never sent.
            touching.Clear();
            touching.UnionWith(now);
        }
    }
}

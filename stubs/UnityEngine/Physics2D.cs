// Stand-in for UnityEngine's 2D physics: bodies move by velocity, colliders are axis-aligned boxes, overlaps raise trigger/collision messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Impulse }
    public enum RigidbodyType2D { Dynamic, Kinematic }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f, mass = 1f;
        public RigidbodyType2D bodyType;
        public bool isKinematic { get { return bodyType != RigidbodyType2D.Dynamic; } set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; } }
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (!isKinematic) velocity += force / mass;
        }
        /// <summary>
        /// Sleep and WakeUp have empty bodies in this stub, so a body keeps moving under velocity
        /// and gravity, while in Unity a sleeping body is not simulated until it wakes.
        /// </summary>
        public void Sleep() { }
        public void WakeUp() { }
        internal void Simulate(float dt)
        {
            if (!isKinematic) velocity += Physics2D.gravity * gravityScale * dt;
            transform.position += (Vector3)(velocity * dt);
        }
    }

    // Colliders are axis-aligned boxes (size scaled by the transform; rotation ignored).
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        internal virtual Vector2 Size { get { return Vector2.zero; } }
        internal Bounds bounds
        {
            get { var s = transform.lossyScale; return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x * Size.x), Mathf.Abs(s.y * Size.y))); }
        }
        // The body that moves the collider: on its object or a parent.
        internal Rigidbody2D Body
        {
            get
            {
                for (var t = transform; t != null; t = t.parent) { var rb = t.GetComponent<Rigidbody2D>(); if (rb != null) return rb; }
                return null;
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 Size { get { return size; } }
    }

    public class Collision2D
    {
        internal Collider2D collider;
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        internal float distance;
    }

    public static class Physics { public static Vector3 gravity = new Vector3(0, -9.81f, 0); }

    public static class Physics2D
    {
        const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static readonly Dictionary<(Collider2D, Collider2D), bool> contacts = new Dictionary<(Collider2D, Collider2D), bool>();
        static readonly int[] ignoredLayers = new int[32];

        // The project's layer collision matrix, set by the host as Unity's physics settings would.
        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            ignoredLayers[layer1] |= 1 << layer2; ignoredLayers[layer2] |= 1 << layer1;
        }

        static List<Collider2D> Colliders(int layerMask)
        {
            return Engine.Components(true).OfType<Collider2D>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0).ToList();
        }

        // Does the collider's box touch the circle (radius 0: the point) or, with radius < 0, the box of half size "half"?
        static bool Touch(Collider2D c, Vector2 center, float radius, Vector2 half)
        {
            var b = c.bounds;
            if (radius < 0) return Mathf.Abs(b.center.x - center.x) <= b.extents.x + half.x && Mathf.Abs(b.center.y - center.y) <= b.extents.y + half.y;
            var near = new Vector2(Mathf.Clamp(center.x, b.min.x, b.max.x), Mathf.Clamp(center.y, b.min.y, b.max.y));
            return (near - center).sqrMagnitude <= radius * radius;
        }

        /// <summary>
        /// This stub moves bodies only by velocity and gravity and never pushes overlapping solid
        /// colliders apart, while Unity resolves non-trigger contacts so that bodies do not pass
        /// through each other.
        /// </summary>
        internal static void Simulate(float dt)
        {
            foreach (var rb in Engine.Components(true).OfType<Rigidbody2D>()) rb.Simulate(dt);
            var all = Colliders(~0);
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    if (a.id > b.id) { a = all[j]; b = all[i]; }
                    Rigidbody2D ra = a.Body, rb = b.Body;
                    if (ra == rb || (ignoredLayers[a.gameObject.layer] & 1 << b.gameObject.layer) != 0 || !Touch(a, b.bounds.center, -1f, b.bounds.extents)) continue;
                    now.Add((a, b));
                    if (contacts.ContainsKey((a, b))) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    contacts[(a, b)] = trigger;
                    if (trigger) { Send(a, "OnTriggerEnter2D", b); Send(b, "OnTriggerEnter2D", a); }
                    else { Send(a, "OnCollisionEnter2D", new Collision2D { collider = b }); Send(b, "OnCollisionEnter2D", new Collision2D { collider = a }); }
                }
            foreach (var pair in contacts.Keys.Where(k => !now.Contains(k)).ToList())
            {
                bool trigger = contacts[pair];
                contacts.Remove(pair);
                // Ended solid contacts are dropped here with no message sent, while Unity also
                // sends OnCollisionExit2D when two solid colliders stop touching.
                if (trigger) { Send(pair.Item1, "OnTriggerExit2D", pair.Item2); Send(pair.Item2, "OnTriggerExit2D", pair.Item1); }
            }
        }

        static void Send(Collider2D to, string message, object arg)
        {
            if (to.destroyed || !to.gameObject.activeInHierarchy) return;
            Engine.SendToObject(to.gameObject, message, arg);
        }

        internal static void Reset() { contacts.Clear(); }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            return RaycastAll(origin, direction).FirstOrDefault();
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
        {
            var d = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (var c in Colliders(DefaultRaycastLayers))
            {
                float t = Hit(c, origin, d);
                if (t >= 0 && t <= distance) hits.Add(new RaycastHit2D { collider = c, distance = t });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        // Distance along the ray to the collider's box (0 when the origin is inside), -1 on a miss.
        static float Hit(Collider2D c, Vector2 o, Vector2 d)
        {
            var b = c.bounds;
            if (Touch(c, o, 0f, Vector2.zero)) return 0f;
            if (d == Vector2.zero) return -1f;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 2; i++)
            {
                float oi = i == 0 ? o.x : o.y, di = i == 0 ? d.x : d.y, lo = i == 0 ? b.min.x : b.min.y, hi = i == 0 ? b.max.x : b.max.y;
                if (Mathf.Abs(di) < 1e-8f) { if (oi < lo || oi > hi) return -1f; continue; }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                tmin = Mathf.Max(tmin, Mathf.Min(t1, t2)); tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
            }
            return tmin <= tmax && tmin >= 0 ? tmin : -1f;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            return Colliders(DefaultRaycastLayers).Where(c => Touch(c, point, radius, Vector2.zero)).ToArray();
        }
    }
}

// Stand-in for UnityEngine's 2D physics: bodies move by velocity, colliders are boxes/circles (no rotation), overlaps raise trigger/collision messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        Vector2 force;
        public Vector2 velocity;
        public float gravityScale = 1f, mass = 1f;
        public RigidbodyType2D bodyType;
        public bool simulated = true;
        public bool isKinematic { get { return bodyType == RigidbodyType2D.Kinematic; } set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; } }
        public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) velocity += f / mass; else force += f;
        }
        public void MovePosition(Vector2 p) { position = p; }
        public void Sleep() { }
        public void WakeUp() { }
        internal void Simulate(float dt)
        {
            if (!simulated || bodyType == RigidbodyType2D.Static) return;
            if (bodyType == RigidbodyType2D.Dynamic) velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
            force = Vector2.zero;
            position += velocity * dt;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
        internal Vector2 Center { get { return transform.TransformPoint(offset); } }
        internal Vector2 Scale { get { var s = transform.lossyScale; return new Vector2(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
        internal virtual float Radius { get { return -1f; } }
        public virtual Bounds bounds { get { return new Bounds(Center, Vector3.zero); } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public override Bounds bounds { get { return new Bounds(Center, Vector3.Scale(size, Scale)); } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override float Radius { get { return radius * Mathf.Max(Scale.x, Scale.y); } }
        public override Bounds bounds { get { return new Bounds(Center, Vector3.one * Radius * 2); } }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
        public override Bounds bounds
        {
            get
            {
                var ps = points.Select(p => (Vector2)transform.TransformPoint(p + offset)).ToList();
                Vector2 min = new Vector2(ps.Min(p => p.x), ps.Min(p => p.y)), max = new Vector2(ps.Max(p => p.x), ps.Max(p => p.y));
                return new Bounds((min + max) / 2, max - min);
            }
        }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody { get { return collider.attachedRigidbody; } }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Vector2 relativeVelocity { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
        public int value;
        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
        public static int NameToLayer(string layerName)
        {
            if (!names.Contains(layerName)) names.Add(layerName);
            return names.IndexOf(layerName);
        }
        public static string LayerToName(int layer) { return layer >= 0 && layer < names.Count ? names[layer] : ""; }
        public static int GetMask(params string[] layerNames) { return layerNames.Aggregate(0, (m, n) => m | 1 << NameToLayer(n)); }
    }

    public static class Physics { public static Vector3 gravity = new Vector3(0, -9.81f, 0); }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2), AllLayers = ~0;
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static readonly Dictionary<(Collider2D, Collider2D), bool> contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        static List<Collider2D> Colliders(int layerMask)
        {
            return Engine.Components(true).OfType<Collider2D>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0).ToList();
        }

        static bool Touch(Vector2 ca, float ra, Vector2 ha, Vector2 cb, float rb, Vector2 hb)
        {
            if (ra >= 0 && rb >= 0) return (ca - cb).sqrMagnitude <= (ra + rb) * (ra + rb);
            if (ra < 0 && rb >= 0) return Touch(cb, rb, hb, ca, ra, ha);
            if (ra >= 0) return (new Vector2(Mathf.Clamp(ca.x, cb.x - hb.x, cb.x + hb.x), Mathf.Clamp(ca.y, cb.y - hb.y, cb.y + hb.y)) - ca).sqrMagnitude <= ra * ra;
            return Mathf.Abs(ca.x - cb.x) <= ha.x + hb.x && Mathf.Abs(ca.y - cb.y) <= ha.y + hb.y;
        }

        static bool Touch(Collider2D c, Vector2 center, float radius, Vector2 half)
        {
            var b = c.bounds;
            return Touch(b.center, c.Radius, b.extents, center, radius, half);
        }

        internal static void Simulate(float dt)
        {
            foreach (var rb in Engine.Components(true).OfType<Rigidbody2D>()) rb.Simulate(dt);
            var all = Colliders(AllLayers);
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    if (a.id > b.id) { a = all[j]; b = all[i]; }
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra == rb || !Touch(a, b.bounds.center, b.Radius, b.bounds.extents)) continue;
                    now.Add((a, b));
                    if (contacts.ContainsKey((a, b))) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    contacts[(a, b)] = trigger;
                    if (trigger) { Send(a, "OnTriggerEnter2D", b); Send(b, "OnTriggerEnter2D", a); }
                    else
                    {
                        var v = (ra != null ? ra.velocity : Vector2.zero) - (rb != null ? rb.velocity : Vector2.zero);
                        Send(a, "OnCollisionEnter2D", new Collision2D { collider = b, otherCollider = a, relativeVelocity = -v });
                        Send(b, "OnCollisionEnter2D", new Collision2D { collider = a, otherCollider = b, relativeVelocity = v });
                    }
                }
            foreach (var pair in contacts.Keys.Where(k => !now.Contains(k)).ToList())
            {
                bool trigger = contacts[pair];
                contacts.Remove(pair);
                if (trigger) { Send(pair.Item1, "OnTriggerExit2D", pair.Item2); Send(pair.Item2, "OnTriggerExit2D", pair.Item1); }
            }
        }

        static void Send(Collider2D to, string message, object arg)
        {
            if (to.destroyed || !to.gameObject.activeInHierarchy) return;
            Engine.SendToObject(to.gameObject, message, arg);
        }

        internal static void Reset() { contacts.Clear(); }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var d = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (var c in Colliders(layerMask))
            {
                float t = Hit(c, origin, d);
                if (t >= 0 && t <= distance) hits.Add(new RaycastHit2D { collider = c, distance = t, point = origin + d * t });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        static float Hit(Collider2D c, Vector2 o, Vector2 d)
        {
            var b = c.bounds;
            if (Touch(c, o, 0f, Vector2.zero)) return 0f;
            if (d == Vector2.zero) return -1f;
            if (c.Radius >= 0)
            {
                var m = o - (Vector2)b.center;
                float p = Vector2.Dot(m, d), q = m.sqrMagnitude - c.Radius * c.Radius, disc = p * p - q;
                return disc < 0 || p > 0 ? -1f : -p - Mathf.Sqrt(disc);
            }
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

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            return Colliders(layerMask).Where(c => Touch(c, point, radius, Vector2.zero)).ToArray();
        }
    }
}

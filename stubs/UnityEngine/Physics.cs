// A plain stand-in for Unity's physics (not a physics engine): bodies integrated each fixed step,
// boxes as world axis-aligned boxes, trigger and collision messages from overlaps, a landing rule
// for falling bodies and ray casts against the boxes.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public const float MaxAngularVelocity = 7f;
        bool mSleeping;

        /// <summary>
        /// Nothing in this stub sets the flag to true, so this stays false, whereas Unity puts
        /// bodies to sleep once they come to rest.
        /// </summary>
        public bool IsSleeping() => mSleeping;
        public void WakeUp() => mSleeping = false;

        /// <summary>
        /// Velocity changes at once here, whereas Unity applies an added force during the next
        /// physics step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { velocity += Change(force, mode, mass); mSleeping = false; }
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.rotation * force, mode);
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            // The inertia is taken as the mass about every axis.
            angularVelocity += Change(torque, mode, mass);
            if (angularVelocity.magnitude > MaxAngularVelocity) angularVelocity = angularVelocity.normalized * MaxAngularVelocity;
        }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => AddTorque(transform.rotation * torque, mode);

        static Vector3 Change(Vector3 f, ForceMode mode, float mass)
        {
            float dt = Time.fixedDeltaTime * Time.timeScale;
            switch (mode)
            {
                case ForceMode.Force: return f * (dt / mass);
                case ForceMode.Acceleration: return f * dt;
                case ForceMode.Impulse: return f / mass;
                default: return f;
            }
        }

        internal void Integrate(float dt)
        {
            if (useGravity) velocity += Physics.gravity * dt;
            angularVelocity *= 1f / (1f + angularDrag * dt);
            transform.position += velocity * dt;
            float w = angularVelocity.magnitude;
            if (w > 1e-6f) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
        public Rigidbody attachedRigidbody => gameObject.GetComponentInParent<Rigidbody>();
        internal virtual Bounds WorldBounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Bounds WorldBounds => new Bounds(transform.TransformPoint(center), size);
    }

    internal struct Bounds
    {
        public Vector3 min, max;
        public Bounds(Vector3 c, Vector3 size) { min = c - size * 0.5f; max = c + size * 0.5f; }
        public bool Overlaps(Bounds o, float e) =>
            min.x <= o.max.x + e && o.min.x <= max.x + e && min.y <= o.max.y + e && o.min.y <= max.y + e &&
            min.z <= o.max.z + e && o.min.z <= max.z + e;
        public bool OverlapsXZ(Bounds o) => min.x <= o.max.x && o.min.x <= max.x && min.z <= o.max.z && o.min.z <= max.z;
        public bool Contains(Vector3 p) =>
            p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
        public Rigidbody rigidbody { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }

    public struct RaycastHit
    {
        public Transform transform { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        const float Contact = 0.01f;
        static HashSet<(Collider, Collider)> sContacts = new HashSet<(Collider, Collider)>();

        static List<Collider> Live() =>
            Runtime.sComponents.OfType<Collider>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();

        internal static void Step(float dt)
        {
            var colliders = Live();
            var bodies = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
            var statics = colliders.Where(c => !c.isTrigger && bodies[c] == null).ToList();
            foreach (var rb in Runtime.sComponents.OfType<Rigidbody>().Where(r => r.gameObject.activeInHierarchy).ToList())
            {
                var own = colliders.Where(c => !c.isTrigger && bodies[c] == rb).ToList();
                float before = own.Count == 0 ? rb.transform.position.y : own.Min(c => c.WorldBounds.min.y);
                rb.Integrate(dt);
                // A body that comes down onto a box without a body, or stands over its top, stops on
                // its top and stops tipping.
                foreach (var c in own)
                {
                    var b = c.WorldBounds;
                    foreach (var s in statics)
                    {
                        var sb = s.WorldBounds;
                        if (b.OverlapsXZ(sb) && b.min.y < sb.max.y && (before >= sb.max.y - Contact || Center(b).y >= sb.max.y))
                        {
                            rb.transform.position += new Vector3(0f, sb.max.y - b.min.y, 0f);
                            rb.velocity = new Vector3(rb.velocity.x, Mathf.Max(rb.velocity.y, 0f), rb.velocity.z);
                            rb.angularVelocity = new Vector3(0f, rb.angularVelocity.y, 0f);
                            b = c.WorldBounds;
                        }
                    }
                }
            }
            Contacts(colliders, bodies);
        }

        static void Contacts(List<Collider> colliders, Dictionary<Collider, Rigidbody> bodies)
        {
            var now = new HashSet<(Collider, Collider)>();
            var bounds = colliders.ToDictionary(c => c, c => c.WorldBounds);
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = bodies[a], rb = bodies[b];
                    if ((ra == null && rb == null) || ra == rb) continue;
                    if (!bounds[a].Overlaps(bounds[b], Contact)) continue;
                    var key = a.mId < b.mId ? (a, b) : (b, a);
                    now.Add(key);
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool entered = !sContacts.Contains(key);
                    // Only OnTriggerEnter is sent for triggers, and the exit loop below skips
                    // them, whereas Unity also sends OnTriggerStay and OnTriggerExit.
                    if (trigger)
                    {
                        if (entered) { Send(a, "OnTriggerEnter", b); Send(b, "OnTriggerEnter", a); }
                    }
                    else
                    {
                        var point = (Center(bounds[a]) + Center(bounds[b])) * 0.5f;
                        string msg = entered ? "OnCollisionEnter" : "OnCollisionStay";
                        Send(a, msg, Hit(b, rb, point));
                        Send(b, msg, Hit(a, ra, point));
                    }
                }
            foreach (var (a, b) in sContacts.Where(k => !now.Contains(k) && !k.Item1.isTrigger && !k.Item2.isTrigger))
            {
                if (a.mDestroyed || b.mDestroyed) continue;
                var point = a.transform.position;
                Send(a, "OnCollisionExit", Hit(b, b.attachedRigidbody, point));
                Send(b, "OnCollisionExit", Hit(a, a.attachedRigidbody, point));
            }
            sContacts = now;
        }

        static Vector3 Center(Bounds b) => (b.min + b.max) * 0.5f;

        static Collision Hit(Collider other, Rigidbody body, Vector3 point) => new Collision
        {
            gameObject = body != null ? body.gameObject : other.gameObject,
            rigidbody = body,
            contacts = new[] { new ContactPoint { point = point } }
        };

        static void Send(Collider c, string message, object arg)
        {
            if (c.mDestroyed || !c.gameObject.activeInHierarchy) return;
            c.gameObject.SendMessage(message, arg);
            var rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != c.gameObject) rb.gameObject.SendMessage(message, arg);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = default;
            var d = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (var c in Live())
            {
                var b = c.WorldBounds;
                if (b.Contains(origin) || !Slab(origin, d, b, out float t, out Vector3 n) || t > best) continue;
                best = t;
                found = true;
                hitInfo = new RaycastHit { transform = c.transform, point = origin + d * t, normal = n };
            }
            return found;
        }

        static bool Slab(Vector3 o, Vector3 d, Bounds b, out float tNear, out Vector3 normal)
        {
            tNear = 0f;
            normal = Vector3.zero;
            float tFar = float.PositiveInfinity;
            float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, mn = { b.min.x, b.min.y, b.min.z }, mx = { b.max.x, b.max.y, b.max.z };
            for (int i = 0; i < 3; i++)
            {
                if (System.Math.Abs(dd[i]) < 1e-8f)
                {
                    if (oo[i] < mn[i] || oo[i] > mx[i]) return false;
                    continue;
                }
                float t1 = (mn[i] - oo[i]) / dd[i], t2 = (mx[i] - oo[i]) / dd[i];
                float sign = -1f;
                if (t1 > t2) { (t1, t2) = (t2, t1); sign = 1f; }
                if (t1 > tNear)
                {
                    tNear = t1;
                    normal = new Vector3(i == 0 ? sign : 0f, i == 1 ? sign : 0f, i == 2 ? sign : 0f);
                }
                tFar = System.Math.Min(tFar, t2);
                if (tNear > tFar) return false;
            }
            return true;
        }
    }
}

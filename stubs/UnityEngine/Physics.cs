// Stand-in for the game engine's physics (UnityEngine): layers, colliders, rigid bodies, queries and
// trigger / collision messages. Capsules stand upright and boxes are axis-aligned, as the game's are.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum RigidbodyConstraints { None = 0, FreezeAll = 126 }

    public struct LayerMask
    {
        /// <summary>The project's layer names by index; the start program fills in the game's own.</summary>
        public static readonly string[] layerNames = new[] { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" }
            .Concat(new string[26]).ToArray();
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        public static int NameToLayer(string layerName) => Array.IndexOf(layerNames, layerName);
        public static int GetMask(params string[] names)
            => names.Select(NameToLayer).Where(i => i >= 0).Aggregate(0, (mask, i) => mask | 1 << i);
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject => collider.gameObject;
    }

    public class Rigidbody : Component
    {
        public Vector3 linearVelocity;
        public float mass = 1f;
        public float linearDamping;
        public bool isKinematic;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: linearVelocity += force / mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: linearVelocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: linearVelocity += force / mass; break;
                case ForceMode.VelocityChange: linearVelocity += force; break;
            }
        }
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public abstract Bounds bounds { get; }
    }

    /// <summary>An upright capsule: a vertical segment swept by radius.</summary>
    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        public Vector3 center;

        internal Vector3 Middle => transform.TransformPoint(center);
        internal float HalfSegment => Mathf.Max(0f, height / 2f - radius);
        /// <summary>
        /// Radius and height are used without the transform's scale. Unity scales a capsule
        /// collider's size by the transform.
        /// </summary>
        public override Bounds bounds => new Bounds(Middle, new Vector3(2 * radius, Mathf.Max(height, 2 * radius), 2 * radius));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        /// <summary>
        /// Size is used without the transform's scale, while Unity scales a box collider by it.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), size);
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>A vertical segment from lo to hi (same x and z) swept by r.</summary>
        struct Round
        {
            public Vector3 lo; public float hi, r;
            public Round(Vector3 lo, float hi, float r) { this.lo = lo; this.hi = hi; this.r = r; }
        }

        static Round ToRound(CapsuleCollider c)
        {
            Vector3 m = c.Middle;
            float h = c.HalfSegment;
            return new Round(m - Vector3.up * h, m.y + h, c.radius);
        }

        static float Distance(Round a, Round b)
        {
            float dx = a.lo.x - b.lo.x, dz = a.lo.z - b.lo.z;
            float gap = Mathf.Max(0f, Mathf.Max(a.lo.y - b.hi, b.lo.y - a.hi));
            return Mathf.Sqrt(dx * dx + dz * dz + gap * gap);
        }

        static bool Overlaps(Round a, Bounds box)
        {
            float y = a.hi < box.min.y ? a.hi : a.lo.y > box.max.y ? a.lo.y : Mathf.Max(a.lo.y, box.min.y);
            Vector3 p = new Vector3(a.lo.x, y, a.lo.z);
            Vector3 q = Vector3.Max(box.min, Vector3.Min(box.max, p));
            return (p - q).sqrMagnitude <= a.r * a.r;
        }

        static bool Overlaps(Round a, Collider c) => c is CapsuleCollider cap
            ? Distance(a, ToRound(cap)) <= a.r + cap.radius
            : Overlaps(a, c.bounds);

        static bool Overlaps(Collider a, Collider b) => a is CapsuleCollider cap ? Overlaps(ToRound(cap), b)
            : b is CapsuleCollider ? Overlaps(b, a) : a.bounds.Intersects(b.bounds);

        static IEnumerable<Collider> Colliders(int layerMask) => Engine.FindAll<Collider>()
            .Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = ~0)
            => Colliders(layerMask).Where(c => Overlaps(new Round(position, position.y, radius), c)).ToArray();

        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask = ~0)
        {
            Vector3 lo = point0.y < point1.y ? point0 : point1;
            var round = new Round(lo, Mathf.Max(point0.y, point1.y), radius);
            return Colliders(layerMask).Where(c => Overlaps(round, c)).ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
            => Raycast(new Ray(origin, direction), out _, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = ~0)
            => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);

        /// <summary>The nearest collider on the mask that the ray enters within maxDistance.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = ~0)
        {
            // The default mask ~0 includes the Ignore Raycast layer, which Unity's default mask
            // leaves out. A box that contains the ray's origin is hit at distance 0, where Unity
            // skips colliders the ray starts inside.
            hitInfo = default;
            float best = maxDistance;
            foreach (Collider c in Colliders(layerMask))
            {
                float t = c is CapsuleCollider cap ? Enter(ray, ToRound(cap)) : Enter(ray, c.bounds);
                if (t >= 0f && t <= best)
                {
                    best = t;
                    hitInfo = new RaycastHit { collider = c, distance = t, point = ray.GetPoint(t) };
                }
            }
            return hitInfo.collider != null;
        }

        static float Enter(Ray ray, Bounds box)
        {
            float near = 0f, far = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (o < box.min[i] || o > box.max[i]) return -1f;
                    continue;
                }
                float t1 = (box.min[i] - o) / d, t2 = (box.max[i] - o) / d;
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
                if (near > far) return -1f;
            }
            return near;
        }

        static float Enter(Ray ray, Round round)
        {
            float best = -1f;
            Vector3 o = ray.origin - round.lo, d = ray.direction;
            float a = d.x * d.x + d.z * d.z, b = 2 * (o.x * d.x + o.z * d.z), c = o.x * o.x + o.z * o.z - round.r * round.r;
            if (c <= 0f && o.y >= 0f && o.y <= round.hi - round.lo.y) return -1f;   // starts inside
            if (a > 1e-8f && b * b - 4 * a * c >= 0f)
            {
                float t = (-b - Mathf.Sqrt(b * b - 4 * a * c)) / (2 * a), y = o.y + t * d.y;
                if (t >= 0f && y >= 0f && y <= round.hi - round.lo.y) best = t;
            }
            foreach (float capY in new[] { 0f, round.hi - round.lo.y })
            {
                Vector3 oc = o - new Vector3(0f, capY, 0f);
                float bb = Vector3.Dot(oc, d), cc = oc.sqrMagnitude - round.r * round.r, disc = bb * bb - cc;
                if (cc <= 0f || disc < 0f) continue;
                float t = -bb - Mathf.Sqrt(disc);
                if (t >= 0f && (best < 0f || t < best)) best = t;
            }
            return best;
        }

        /// <summary>Moves the bodies, rests them on static ground, then sends the contact messages.</summary>
        internal static void Step(float dt)
        {
            List<Collider> colliders = Engine.FindAll<Collider>().Where(c => c.enabled).ToList();
            List<BoxCollider> grounds = colliders.OfType<BoxCollider>().Where(b => !b.isTrigger && b.attachedRigidbody == null).ToList();
            foreach (Rigidbody body in Engine.FindAll<Rigidbody>())
            {
                if (body.isKinematic || body.constraints == RigidbodyConstraints.FreezeAll) continue;
                if (body.useGravity) body.linearVelocity += gravity * dt;
                body.transform.position += body.linearVelocity * dt;
                body.linearVelocity *= Mathf.Max(0f, 1f - body.linearDamping * dt);
                foreach (CapsuleCollider cap in colliders.OfType<CapsuleCollider>().Where(c => !c.isTrigger && c.attachedRigidbody == body))
                    foreach (BoxCollider ground in grounds)
                    {
                        Bounds box = ground.bounds;
                        Round round = ToRound(cap);
                        float bottom = round.lo.y - round.r;
                        if (round.lo.x < box.min.x || round.lo.x > box.max.x || round.lo.z < box.min.z || round.lo.z > box.max.z) continue;
                        if (bottom >= box.max.y || bottom < box.max.y - 1f) continue;
                        body.transform.position += Vector3.up * (box.max.y - bottom);
                        if (body.linearVelocity.y < 0f) body.linearVelocity = new Vector3(body.linearVelocity.x, 0f, body.linearVelocity.z);
                    }
            }

            var now = new HashSet<(Collider, Collider)>();
            var messages = new List<Action>();
            var bodies = colliders.Select(c => c.attachedRigidbody).ToList();
            var bounds = colliders.Select(c => c.bounds).ToList();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    // Two kinematic bodies that touch still get OnCollisionStay here, while Unity
                    // by default reports no contacts between two kinematic bodies.
                    if ((ra == null && rb == null) || (ra != null && ra == rb) || !bounds[i].Intersects(bounds[j]) || !Overlaps(a, b)) continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        if (!touching.Contains((a, b))) messages.Add(() => SendPair(a, b, "OnTriggerEnter"));
                        now.Add((a, b));
                        messages.Add(() => SendPair(a, b, "OnTriggerStay"));
                    }
                    else messages.Add(() => SendPair(a, b, "OnCollisionStay"));
                }
            // Only OnTriggerEnter, OnTriggerStay and OnCollisionStay are ever sent. Unity also
            // sends OnTriggerExit, OnCollisionEnter and OnCollisionExit, and it pushes overlapping
            // bodies apart, which this step never does.
            touching = now;
            foreach (Action send in messages) send();
        }

        static void SendPair(Collider a, Collider b, string message)
        {
            Send(a, b, message);
            Send(b, a, message);
        }

        static void Send(Collider to, Collider other, string message)
        {
            if (!to || !other || !to.gameObject.activeInHierarchy) return;
            object arg = message == "OnCollisionStay" ? new Collision { collider = other } : (object)other;
            var receivers = new List<GameObject> { to.gameObject };
            Rigidbody body = to.attachedRigidbody;
            if (body != null && body.gameObject != to.gameObject) receivers.Add(body.gameObject);
            foreach (GameObject go in receivers) Engine.SendToScripts(go, message, arg);
        }
    }
}

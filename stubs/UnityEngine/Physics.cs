// Stand-in for Unity's physics: plain bodies moved by their velocity each fixed step, box colliders
// as axis-aligned bounds, ray and sphere queries, and each step's overlaps sent as trigger and
// collision messages. Overlapping bodies are pushed apart; there is no gravity, spin or friction.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public float mass = 1f;

        public Vector3 position { get { return transform.position; } }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
            {
                return;
            }
            switch (mode)
            {
                case ForceMode.Force:
                    velocity += force / mass * Time.fixedDeltaTime;
                    break;
                case ForceMode.Acceleration:
                    velocity += force * Time.fixedDeltaTime;
                    break;
                case ForceMode.Impulse:
                    velocity += force / mass;
                    break;
                default:
                    velocity += force;
                    break;
            }
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            // The position is ignored here, so no spin results; Unity also adds torque from the
            // offset between this point and the centre of mass.
            AddForce(force, mode);
        }

        /// <summary>
        /// Pushes away from the explosion, fading to nothing at its radius; the upwards modifier
        /// lowers the point pushed from, so the body is lifted too.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius,
            float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            var offset = transform.position - explosionPosition;
            if (explosionRadius > 0f && offset.magnitude > explosionRadius)
            {
                return;
            }
            float falloff = explosionRadius > 0f ? 1f - offset.magnitude / explosionRadius : 1f;
            AddForce((offset + Vector3.up * upwardsModifier).normalized * explosionForce * falloff, mode);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Physics.Cast(this, ray, maxDistance, out hitInfo);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                var result = new Bounds(transform.TransformPoint(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                    result.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size, corner)));
                }
                return result;
            }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;

        public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
        public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider == null ? null : collider.transform; } }
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
    }

    public class Collision
    {
        public Collider collider;
        public Rigidbody rigidbody;
        public ContactPoint[] contacts = new ContactPoint[0];

        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics
    {
        public const int AllLayers = -1;
        public const int DefaultRaycastLayers = ~(1 << 2);
        const float ContactSlop = 0.01f;

        static readonly HashSet<KeyValuePair<Collider, Collider>> ignored = new HashSet<KeyValuePair<Collider, Collider>>();
        static Dictionary<KeyValuePair<Collider, Collider>, bool> touching = new Dictionary<KeyValuePair<Collider, Collider>, bool>();

        internal static void Reset()
        {
            ignored.Clear();
            touching.Clear();
        }

        /// <summary>
        /// An inactive collider loses its contacts, so once active again its overlaps begin anew.
        /// </summary>
        internal static void DropInactive()
        {
            foreach (var pair in touching.Keys.Where(p => !p.Key.gameObject.activeInHierarchy || !p.Value.gameObject.activeInHierarchy).ToArray())
            {
                touching.Remove(pair);
            }
        }

        static IEnumerable<Collider> Colliders(int layerMask)
        {
            return Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0);
        }

        static KeyValuePair<Collider, Collider> Pair(Collider a, Collider b)
        {
            return new KeyValuePair<Collider, Collider>(a, b);
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore)
            {
                ignored.Add(Pair(collider1, collider2));
                ignored.Add(Pair(collider2, collider1));
            }
            else
            {
                ignored.Remove(Pair(collider1, collider2));
                ignored.Remove(Pair(collider2, collider1));
            }
        }

        /// <summary>
        /// A ray against a collider's bounds; a ray that starts inside them does not hit, as in Unity.
        /// </summary>
        internal static bool Cast(Collider collider, Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            // Rays meet the collider's axis-aligned bounds, so a rotated box is hit as the larger
            // box enclosing it, unlike Unity, which tests the oriented box itself.
            var bounds = collider.bounds;
            float[] origin = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] direction = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] min = { bounds.min.x, bounds.min.y, bounds.min.z };
            float[] max = { bounds.max.x, bounds.max.y, bounds.max.z };
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(direction[i]) < 1e-8f)
                {
                    if (origin[i] < min[i] || origin[i] > max[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min[i] - origin[i]) / direction[i];
                float t2 = (max[i] - origin[i]) / direction[i];
                if (Mathf.Min(t1, t2) > near)
                {
                    near = Mathf.Min(t1, t2);
                    axis = i;
                }
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            if (near > far || near < 0f || near > maxDistance)
            {
                return false;
            }
            float[] normal = { 0f, 0f, 0f };
            normal[axis] = -Mathf.Sign(direction[axis]);
            hit.collider = collider;
            hit.distance = near;
            hit.point = ray.origin + ray.direction * near;
            hit.normal = new Vector3(normal[0], normal[1], normal[2]);
            return true;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo,
            float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit { distance = float.PositiveInfinity };
            var ray = new Ray(origin, direction);
            foreach (var collider in Colliders(layerMask))
            {
                RaycastHit hit;
                if (Cast(collider, ray, maxDistance, out hit) && hit.distance < hitInfo.distance)
                {
                    hitInfo = hit;
                }
            }
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            // Spheres are tested against axis-aligned bounds too, so this can report a rotated box
            // that Unity, which uses the true shape, would not find.
            return Colliders(layerMask).Where(c =>
            {
                var b = c.bounds;
                var closest = new Vector3(Mathf.Clamp(position.x, b.min.x, b.max.x), Mathf.Clamp(position.y, b.min.y, b.max.y),
                    Mathf.Clamp(position.z, b.min.z, b.max.z));
                return Vector3.Distance(closest, position) <= radius;
            }).ToArray();
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers)
        {
            var found = OverlapSphere(position, radius, layerMask);
            int count = Mathf.Min(found.Length, results.Length);
            System.Array.Copy(found, results, count);
            return count;
        }

        static void Send(Collider collider, string message, object value)
        {
            collider.gameObject.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
            var body = collider.attachedRigidbody;
            if (body != null && body.gameObject != collider.gameObject)
            {
                body.gameObject.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
            }
        }

        static bool Dynamic(Rigidbody body)
        {
            return body != null && !body.isKinematic;
        }

        static void Separate(Rigidbody body, Vector3 normal, float depth)
        {
            body.transform.position += normal * depth;
            float into = Vector3.Dot(body.velocity, normal);
            if (into < 0f)
            {
                body.velocity -= normal * into;
            }
        }

        /// <summary>
        /// One fixed step: bodies move, overlapping solids are pushed apart, and the messages for
        /// contacts that began, lasted or ended go out once all pairs are known.
        /// </summary>
        internal static void Step(float deltaTime)
        {
            foreach (var body in Object.FindObjectsOfType<Rigidbody>().Where(b => !b.isKinematic))
            {
                body.transform.position += body.velocity * deltaTime;
            }
            var colliders = Colliders(AllLayers).ToArray();
            var bodies = colliders.Select(c => c.attachedRigidbody).ToArray();
            var allBounds = colliders.Select(c => c.bounds).ToArray();
            var now = new Dictionary<KeyValuePair<Collider, Collider>, bool>();
            var messages = new List<System.Action>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody bodyA = bodies[i], bodyB = bodies[j];
                    bool trigger = a.isTrigger || b.isTrigger;
                    if ((bodyA == null && bodyB == null) || bodyA == bodyB || ignored.Contains(Pair(a, b))
                        || (!trigger && !Dynamic(bodyA) && !Dynamic(bodyB)))
                    {
                        continue;
                    }
                    Bounds boundsA = allBounds[i], boundsB = allBounds[j];
                    var overlap = Vector3.Min(boundsA.max, boundsB.max) - Vector3.Max(boundsA.min, boundsB.min);
                    if (overlap.x < -ContactSlop || overlap.y < -ContactSlop || overlap.z < -ContactSlop)
                    {
                        continue;
                    }
                    var key = Pair(a, b);
                    bool began = !touching.ContainsKey(key);
                    now[key] = trigger;
                    if (trigger)
                    {
                        var message = began ? "OnTriggerEnter" : "OnTriggerStay";
                        messages.Add(() => Send(a, message, b));
                        messages.Add(() => Send(b, message, a));
                        continue;
                    }
                    var side = boundsA.center - boundsB.center;
                    float depth = Mathf.Min(overlap.x, Mathf.Min(overlap.y, overlap.z));
                    var normal = depth == overlap.x ? new Vector3(side.x < 0f ? -1f : 1f, 0f, 0f)
                        : depth == overlap.y ? new Vector3(0f, side.y < 0f ? -1f : 1f, 0f)
                        : new Vector3(0f, 0f, side.z < 0f ? -1f : 1f);
                    depth = Mathf.Max(depth, 0f);
                    if (Dynamic(bodyA) && Dynamic(bodyB))
                    {
                        // Two bodies that meet move on together along the normal, by their masses.
                        float speedA = Vector3.Dot(bodyA.velocity, normal), speedB = Vector3.Dot(bodyB.velocity, normal);
                        float shared = (speedA * bodyA.mass + speedB * bodyB.mass) / (bodyA.mass + bodyB.mass);
                        if (speedA < speedB)
                        {
                            bodyA.velocity += normal * (shared - speedA);
                            bodyB.velocity += normal * (shared - speedB);
                        }
                        bodyA.transform.position += normal * depth / 2f;
                        bodyB.transform.position -= normal * depth / 2f;
                    }
                    else if (Dynamic(bodyA))
                    {
                        Separate(bodyA, normal, depth);
                    }
                    else
                    {
                        Separate(bodyB, -normal, depth);
                    }
                    // A body pushed out of one collider is not pushed again for the same overlap.
                    allBounds[i] = a.bounds;
                    allBounds[j] = b.bounds;
                    // Solid contacts send only OnCollisionEnter and later OnCollisionExit; this
                    // stub never sends OnCollisionStay, which Unity sends on each step that a
                    // contact lasts.
                    if (began)
                    {
                        // Each collision carries a single contact point on A's face along the
                        // normal; Unity reports one point for each contact it finds, often
                        // several.
                        var point = boundsA.center - normal * (Vector3.Dot(boundsA.extents, new Vector3(Mathf.Abs(normal.x), Mathf.Abs(normal.y), Mathf.Abs(normal.z))));
                        var toA = new Collision { collider = b, rigidbody = bodyB, contacts = new[] { new ContactPoint { point = point, normal = normal } } };
                        var toB = new Collision { collider = a, rigidbody = bodyA, contacts = new[] { new ContactPoint { point = point, normal = -normal } } };
                        messages.Add(() => Send(a, "OnCollisionEnter", toA));
                        messages.Add(() => Send(b, "OnCollisionEnter", toB));
                    }
                }
            }
            foreach (var ended in touching.Where(t => !now.ContainsKey(t.Key)))
            {
                Collider a = ended.Key.Key, b = ended.Key.Value;
                if (!a || !b || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (ended.Value)
                {
                    messages.Add(() => Send(a, "OnTriggerExit", b));
                    messages.Add(() => Send(b, "OnTriggerExit", a));
                }
                else
                {
                    var toA = new Collision { collider = b, rigidbody = b.attachedRigidbody };
                    var toB = new Collision { collider = a, rigidbody = a.attachedRigidbody };
                    messages.Add(() => Send(a, "OnCollisionExit", toA));
                    messages.Add(() => Send(b, "OnCollisionExit", toB));
                }
            }
            touching = now;
            messages.ForEach(m => m());
        }
    }
}

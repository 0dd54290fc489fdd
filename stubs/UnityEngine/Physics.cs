// Stand-in for the Unity engine: a plain physics step, not a physics engine. Bodies get gravity and move by
// their velocity; axis-aligned boxes send trigger and collision messages; a body is pushed out of a collider
// that has no Rigidbody, so falling pieces settle and sleep. No joints, rotation dynamics or friction model.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public bool useGravity = true;
        public bool isKinematic;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
            {
                return;
            }

            float step = Time.fixedDeltaTime;
            velocity += mode == ForceMode.Force ? force * step / mass
                : mode == ForceMode.Acceleration ? force * step
                : mode == ForceMode.Impulse ? force / mass
                : force;
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);

        /// <summary>
        /// Falls off linearly to nothing at the radius; the direction is taken from upwardsModifier below the
        /// explosion, which lifts what it pushes.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0, ForceMode mode = ForceMode.Force)
        {
            float distance = Vector3.Distance(transform.position, explosionPosition);
            if (explosionRadius > 0 && distance >= explosionRadius)
            {
                return;
            }

            float falloff = explosionRadius > 0 ? 1 - distance / explosionRadius : 1;
            var direction = (transform.position - explosionPosition + Vector3.up * upwardsModifier).normalized;
            AddForce(direction * (explosionForce * falloff), mode);
        }

        public bool IsSleeping() => velocity.magnitude < 0.1f;
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;

        public abstract Bounds bounds { get; }
    }

    /// <summary>Its bounds are an axis-aligned box from the position and lossyScale; rotation is not followed.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds => new Bounds(transform.position + Vector3.Scale(center, transform.lossyScale), Vector3.Scale(size, transform.lossyScale));
    }

    public struct ContactPoint
    {
        public Vector3 normal;
    }

    public class Collision
    {
        public ContactPoint[] contacts;
    }

    public static class Physics
    {
        const float Skin = 0.01f;
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static List<Collider> Colliders() => Object.FindObjectsOfType<Collider>().ToList();

        /// <summary>Active colliders whose bounds reach the sphere.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return Colliders().Where(c => c.bounds.SqrDistance(position) <= radius * radius).ToArray();
        }

        internal static void Step(float step)
        {
            foreach (var body in Object.FindObjectsOfType<Rigidbody>().Where(b => !b.isKinematic))
            {
                if (body.useGravity)
                {
                    body.velocity += gravity * step;
                }

                body.transform.position += body.velocity * step;
            }

            var colliders = Colliders();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var pair = (colliders[i], colliders[j]);
                    if (Touch(pair.Item1, pair.Item2, !touching.Contains(pair)))
                    {
                        now.Add(pair);
                    }
                }
            }

            foreach (var (a, b) in touching.Where(p => !now.Contains(p) && p.Item1 && p.Item2 && (p.Item1.isTrigger || p.Item2.isTrigger)))
            {
                Host.Send(a, b, "OnTriggerExit");
            }

            touching = now;
        }

        /// <summary>
        /// A pair touches when one of them has a Rigidbody and their boxes overlap (within the skin for
        /// collisions). The normal is the axis of least overlap, pointing at b.
        /// </summary>
        static bool Touch(Collider a, Collider b, bool entering)
        {
            var bodyA = a.GetComponent<Rigidbody>();
            var bodyB = b.GetComponent<Rigidbody>();
            if (bodyA == null && bodyB == null)
            {
                return false;
            }

            bool trigger = a.isTrigger || b.isTrigger;
            Bounds boxA = a.bounds, boxB = b.bounds;
            int axis = 0;
            float depth = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float overlap = System.Math.Min(boxA.max[i], boxB.max[i]) - System.Math.Max(boxA.min[i], boxB.min[i]);
                if (overlap < (trigger ? 0 : -Skin))
                {
                    return false;
                }

                if (overlap < depth)
                {
                    (axis, depth) = (i, overlap);
                }
            }

            if (trigger)
            {
                Host.Send(a, b, entering ? "OnTriggerEnter" : "OnTriggerStay");
                return true;
            }

            var normal = new Vector3(axis == 0 ? 1 : 0, axis == 1 ? 1 : 0, axis == 2 ? 1 : 0);
            normal *= boxB.center[axis] >= boxA.center[axis] ? 1 : -1;
            if (bodyA == null)
            {
                PushOut(bodyB, normal, depth);
            }
            else if (bodyB == null)
            {
                PushOut(bodyA, -normal, depth);
            }

            if (entering)
            {
                Host.Send(a.gameObject, "OnCollisionEnter", new Collision { contacts = new[] { new ContactPoint { normal = -normal } } });
                Host.Send(b.gameObject, "OnCollisionEnter", new Collision { contacts = new[] { new ContactPoint { normal = normal } } });
            }

            return true;
        }

        /// <summary>Out of the surface; the velocity into it is lost, and half of the rest.</summary>
        static void PushOut(Rigidbody body, Vector3 normal, float depth)
        {
            if (body.isKinematic)
            {
                return;
            }

            body.transform.position += normal * Mathf.Max(depth, 0);
            float into = Vector3.Dot(body.velocity, normal);
            if (into < 0)
            {
                body.velocity = (body.velocity - normal * into) * 0.5f;
            }
        }
    }
}

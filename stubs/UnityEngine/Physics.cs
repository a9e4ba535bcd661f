// Stand-in for the Unity engine's physics, kept plain: rigid bodies under gravity with forces,
// sphere and box colliders, and OnTriggerEnter/OnCollisionEnter sent to the scripts on both
// objects. Enough for a kicked ball to fly, curve and pass through a target's trigger.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        bool kinematic;
        /// <summary>A kinematic body is moved by its transform only: it loses its velocity, as in PhysX.</summary>
        public bool isKinematic
        {
            get => kinematic;
            set { kinematic = value; if (value) { velocity = Vector3.zero; angularVelocity = Vector3.zero; } }
        }
        public bool useGravity = true;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public float maxAngularVelocity = 7f;


        static Vector3 Change(Vector3 f, ForceMode mode, float mass)
        {
            switch (mode)
            {
                case ForceMode.Force: return f * Time.fixedDeltaTime / mass;
                case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
                case ForceMode.Impulse: return f / mass;
                default: return f;
            }
        }
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { if (!isKinematic) velocity += Change(force, mode, mass); }
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            // Torque is divided by mass here, unlike Unity, which scales it by the body's inertia
            // tensor.
            angularVelocity = Vector3.ClampMagnitude(angularVelocity + Change(torque, mode, mass), maxAngularVelocity);
        }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => AddTorque(transform.rotation * torque, mode);
        public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddRelativeTorque(new Vector3(x, y, z), mode);
        /// <summary>A force away from the centre also spins the body.</summary>
        public void AddForceAtPosition(Vector3 force, Vector3 pos, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(pos - transform.position, force), mode);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        /// <summary>The point of this collider nearest to p, in world space.</summary>
        internal virtual Vector3 Closest(Vector3 p) => transform.TransformPoint(center);
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal float worldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
        internal override Vector3 Closest(Vector3 p)
        {
            Vector3 c = transform.TransformPoint(center), d = p - c;
            return d.magnitude <= worldRadius ? p : c + d.normalized * worldRadius;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override Vector3 Closest(Vector3 p)
        {
            Vector3 local = transform.InverseTransformPoint(p) - center, h = size * 0.5f;
            Vector3 q = new Vector3(Mathf.Clamp(local.x, -h.x, h.x), Mathf.Clamp(local.y, -h.y, h.y), Mathf.Clamp(local.z, -h.z, h.z));
            return transform.TransformPoint(q + center);
        }
    }

    /// <summary>
    /// A mesh collider is tested as a box of size in this stub, unlike Unity, which tests its mesh.
    /// </summary>
    public class MeshCollider : BoxCollider { }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Vector3 relativeVelocity { get; internal set; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
        public float distance;
        public Transform transform => collider.transform;
    }

    public static class LayerMask
    {
        static readonly string[] names = new string[32];
        static LayerMask()
        {
            names[0] = "Default"; names[5] = "UI"; names[8] = "UIMainCamera"; names[9] = "AILayer";
            names[10] = "OutBallCollider"; names[11] = "BallEndPosition"; names[12] = "Target"; names[19] = "Ball";
        }
        public static int NameToLayer(string name) => System.Array.IndexOf(names, name);
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        internal static void Reset() { touching.Clear(); gravity = new Vector3(0, -9.81f, 0); }

        static bool Live(Collider c) => c.enabled && !c.destroyed && c.gameObject.activeInHierarchy;

        internal static void Simulate(float dt, List<GameObject> objects)
        {
            List<Collider> colliders = new List<Collider>();
            List<Rigidbody> bodies = new List<Rigidbody>();
            foreach (GameObject go in objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    if (c is Collider col && col.enabled) colliders.Add(col);
                    else if (c is Rigidbody rb && !rb.isKinematic) bodies.Add(rb);
                }
            }
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            foreach (Rigidbody rb in bodies)
            {
                if (rb.destroyed || !rb.gameObject.activeInHierarchy || rb.isKinematic) continue;
                if (rb.useGravity) rb.velocity += gravity * dt;
                rb.velocity *= Mathf.Clamp01(1f - rb.drag * dt);
                rb.angularVelocity *= Mathf.Clamp01(1f - rb.angularDrag * dt);
                SphereCollider ball = rb.GetComponent<SphereCollider>();
                Vector3 move = rb.velocity * dt;
                int steps = ball != null && ball.enabled ? Mathf.Max(1, Mathf.CeilToInt(move.magnitude / Mathf.Max(ball.worldRadius * 0.5f, 0.01f))) : 1;
                for (int s = 0; s < steps && !rb.isKinematic && !rb.destroyed; s++)
                {
                    rb.transform.position += rb.velocity * (dt / steps);
                    // Only a body with a live SphereCollider of its own collides or gets messages
                    // in this stub; in Unity any collider shape on the body does.
                    if (ball == null || !Live(ball)) continue;
                    foreach (Collider other in colliders)
                    {
                        if (other == ball || !Live(other) || other.transform.IsChildOf(rb.transform)) continue;
                        Vector3 c = rb.transform.TransformPoint(ball.center);
                        Vector3 p = other.Closest(c), d = c - p;
                        float r = ball.worldRadius;
                        if (d.sqrMagnitude > r * r) continue;
                        var pair = (ball, other);
                        now.Add(pair);
                        bool entered = !touching.Contains(pair);
                        if (other.isTrigger || ball.isTrigger)
                        {
                            if (entered)
                            {
                                touching.Add(pair);
                                other.gameObject.SendMessage("OnTriggerEnter", ball, SendMessageOptions.DontRequireReceiver);
                                rb.gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
                            }
                            continue;
                        }
                        Vector3 n = d.sqrMagnitude > 1E-8f ? d.normalized : -rb.velocity.normalized;
                        rb.transform.position += n * (r - d.magnitude);
                        float vn = Vector3.Dot(rb.velocity, n);
                        Vector3 relative = rb.velocity;
                        // Only the moving body is pushed out and bounced here, with fixed factors;
                        // in Unity the other rigidbody is pushed too, and physic materials set the
                        // bounce.
                        if (vn < 0) rb.velocity = (rb.velocity - n * vn) * 0.8f - n * vn * 0.4f;
                        if (entered)
                        {
                            touching.Add(pair);
                            other.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = ball, relativeVelocity = relative }, SendMessageOptions.DontRequireReceiver);
                            rb.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = other, relativeVelocity = relative }, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                }
                if (rb.angularVelocity.sqrMagnitude > 0)
                    rb.transform.rotation = Quaternion.AngleAxis(rb.angularVelocity.magnitude * dt * Mathf.Rad2Deg, rb.angularVelocity) * rb.transform.rotation;
            }
            // Only enter messages exist in this stub: pairs that part send no OnTriggerExit or
            // OnCollisionExit, and no Stay messages are sent, unlike Unity.
            touching.RemoveWhere(p => !now.Contains(p) && p.Item1 != null);
        }

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity)
        {
            hit = default(RaycastHit);
            // Raycast never hits in this stub and leaves hit empty, unlike Unity, which tests the
            // ray against the scene's colliders.
            return false;
        }
    }
}

// Stand-in for Unity physics (UnityEngine): rigidbodies with gravity and velocity, box colliders (rotation
// ignored), push-out from solid colliders that have no rigidbody, rays, overlap spheres, and trigger and
// collision messages. Spring joints keep their settings and are not simulated. Written for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public bool isKinematic;
        public Vector3 linearVelocity;

        public Vector3 position { get => transform.position; set => transform.position = value; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            linearVelocity += mode == ForceMode.Force ? force * Time.fixedDeltaTime / mass
                : mode == ForceMode.Acceleration ? force * Time.fixedDeltaTime
                : mode == ForceMode.Impulse ? force / mass
                : force;
        }

        public void MoveRotation(Quaternion rotation) => transform.rotation = rotation;
    }

    // A box centred on its object, size scaled by the object's world scale.
    public class Collider : Component
    {
        public bool isTrigger;
        public Vector3 size = Vector3.one;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        Vector3 half => Vector3.Scale(size, transform.lossyScale) * 0.5f;
        internal Vector3 min => transform.position - half;
        internal Vector3 max => transform.position + half;
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Rigidbody rigidbody => collider?.attachedRigidbody;
    }

    public class SpringJoint : Component
    {
        public Rigidbody connectedBody;
        public float spring, damper, minDistance, maxDistance;
        public bool autoConfigureConnectedAnchor = true;
        public Vector3 connectedAnchor;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        static List<(Collider, Collider)> touching = new List<(Collider, Collider)>();

        static List<T> Live<T>() where T : Component => new List<T>(Object.FindObjectsByType<T>(FindObjectsSortMode.None));

        internal static void Reset() => touching.Clear();

        // The nearest box the ray enters within the distance and mask; a box around the start is not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -1)
        {
            hitInfo = default;
            var d = direction.normalized;
            bool found = false;
            foreach (var c in Live<Collider>())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Vector3 lo = c.min, hi = c.max;
                float enter = 0f, exit = float.PositiveInfinity;
                int axis = -1;
                for (int i = 0; i < 3; i++)
                {
                    if (Math.Abs(d[i]) < 1e-8f)
                    {
                        if (origin[i] < lo[i] || origin[i] > hi[i]) exit = -1f;
                        continue;
                    }
                    float a = (lo[i] - origin[i]) / d[i], b = (hi[i] - origin[i]) / d[i];
                    if (a > b) (a, b) = (b, a);
                    if (a > enter) { enter = a; axis = i; }
                    exit = Math.Min(exit, b);
                }
                if (axis < 0 || enter > exit || enter > maxDistance || (found && enter >= hitInfo.distance)) continue;
                var normal = Vector3.zero;
                normal[axis] = d[axis] > 0 ? -1f : 1f;
                hitInfo = new RaycastHit { point = origin + d * enter, normal = normal, distance = enter, collider = c };
                found = true;
            }
            return found;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
        {
            return Live<Collider>().FindAll(c =>
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) return false;
                Vector3 lo = c.min, hi = c.max;
                var closest = new Vector3(Mathf.Clamp(position.x, lo.x, hi.x), Mathf.Clamp(position.y, lo.y, hi.y), Mathf.Clamp(position.z, lo.z, hi.z));
                return Vector3.Distance(closest, position) <= radius;
            }).ToArray();
        }

        internal static void Simulate()
        {
            var colliders = Live<Collider>();
            foreach (var body in Live<Rigidbody>())
            {
                if (body.isKinematic) continue;
                body.linearVelocity += gravity * Time.fixedDeltaTime;
                body.position += body.linearVelocity * Time.fixedDeltaTime;
                var own = body.GetComponent<Collider>();
                if (own == null || own.isTrigger) continue;
                foreach (var solid in colliders)
                    if (!solid.isTrigger && solid.attachedRigidbody == null) PushOut(body, own, solid);
            }

            var now = new List<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra == null && rb == null) || (ra != null && ra == rb) || Depth(a, b, out _) < -1e-3f) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b))) Tell(a, b, "Enter");
                    else if (a.isTrigger || b.isTrigger) Tell(a, b, "Stay");
                }
            foreach (var (a, b) in touching)
                if (!now.Contains((a, b)) && colliders.Contains(a) && colliders.Contains(b)) Tell(a, b, "Exit");
            touching = now;
        }

        // Overlap along the shallowest axis (negative when apart).
        static float Depth(Collider a, Collider b, out int axis)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            float depth = float.PositiveInfinity;
            axis = 0;
            for (int i = 0; i < 3; i++)
            {
                float overlap = Math.Min(amax[i], bmax[i]) - Math.Max(amin[i], bmin[i]);
                if (overlap < depth) { depth = overlap; axis = i; }
            }
            return depth;
        }

        static void PushOut(Rigidbody body, Collider own, Collider solid)
        {
            float depth = Depth(own, solid, out int axis);
            if (depth <= 0f) return;
            float side = own.min[axis] + own.max[axis] < solid.min[axis] + solid.max[axis] ? -1f : 1f;
            var p = body.position;
            p[axis] += side * depth;
            body.position = p;
            var v = body.linearVelocity;
            if (v[axis] * side < 0f) v[axis] = 0f;
            body.linearVelocity = v;
        }

        static void Tell(Collider a, Collider b, string phase)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            if (!trigger && phase == "Stay") return;
            foreach (var (self, other) in new[] { (a, b), (b, a) })
            {
                object arg = trigger ? other : new Collision { gameObject = other.gameObject };
                foreach (var c in self.gameObject.components.ToArray())
                    Engine.Send(c, (trigger ? "OnTrigger" : "OnCollision") + phase, arg);
            }
        }
    }
}

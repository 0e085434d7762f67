// Unity engine stand-in: plain physics: box and sphere colliders, raycasts with layer masks (a ray starting inside a
// collider does not hit it), rigidbodies integrated each fixed step that rest on wheels or on the collider below them,
// and wheel colliders that find the ground below them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider?.transform;
        public Rigidbody rigidbody => collider?.attachedRigidbody;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody => gameObject.GetComponentInParent<Rigidbody>();

        /// <summary>Distance along the ray to the surface, or a negative number when the ray misses.</summary>
        internal abstract float Intersect(Vector3 origin, Vector3 direction, out Vector3 normal);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override float Intersect(Vector3 origin, Vector3 direction, out Vector3 normal)
        {
            normal = Vector3.up;
            Vector3 s = Vector3.Scale(transform.lossyScale, size) / 2;
            Quaternion inv = Quaternion.Inverse(transform.rotation);
            Vector3 o = inv * (origin - transform.TransformPoint(center));
            Vector3 d = inv * direction;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (Math.Abs(o[i]) > s[i])
                        return -1;
                    continue;
                }
                float t1 = (-s[i] - o[i]) / d[i], t2 = (s[i] - o[i]) / d[i];
                if (t1 > t2)
                    (t1, t2) = (t2, t1);
                if (t1 > near)
                {
                    near = t1;
                    axis = i;
                }
                far = Math.Min(far, t2);
                if (near > far)
                    return -1;
            }
            if (far < 0 || near < 0)
                return -1;
            Vector3 n = Vector3.zero;
            n[axis] = d[axis] > 0 ? -1 : 1;
            normal = transform.rotation * n;
            return near;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override float Intersect(Vector3 origin, Vector3 direction, out Vector3 normal)
        {
            Vector3 c = transform.TransformPoint(center);
            Vector3 ls = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(ls.x), Math.Max(Math.Abs(ls.y), Math.Abs(ls.z)));
            Vector3 oc = origin - c;
            float b = Vector3.Dot(oc, direction), q = oc.sqrMagnitude - r * r, disc = b * b - q;
            normal = Vector3.up;
            if (disc < 0)
                return -1;
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0)
                return -1;
            normal = (origin + direction * t - c).normalized;
            return t;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Cast(origin, direction, maxDistance, layerMask, null, out hitInfo);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity) =>
            Cast(origin, direction, maxDistance, ~0, null, out hitInfo);

        internal static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, Func<Collider, bool> skip, out RaycastHit hitInfo)
        {
            hitInfo = default;
            direction = direction.normalized;
            float best = float.PositiveInfinity;
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & 1 << c.gameObject.layer) == 0 || skip != null && skip(c))
                    continue;
                float d = c.Intersect(origin, direction, out Vector3 n);
                if (d >= 0 && d <= maxDistance && d < best)
                {
                    best = d;
                    hitInfo = new RaycastHit { point = origin + direction * d, normal = n, distance = d, collider = c };
                }
            }
            return hitInfo.collider != null;
        }

        internal static void Step(float dt)
        {
            foreach (var body in Object.FindObjectsOfType<Rigidbody>())
                body.Integrate(dt);
        }
    }

    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange
    }

    public class Rigidbody : Component
    {
        private Vector3 _force;
        private Vector3? _movePosition;
        private Quaternion? _moveRotation;

        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1;
        public float drag;
        public bool useGravity = true;
        public bool isKinematic;
        public Vector3 centerOfMass;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.Force)
                _force += force;
            else if (mode == ForceMode.Acceleration)
                _force += force * mass;
            else
                velocity += mode == ForceMode.Impulse ? force / mass : force;
        }

        /// <summary>A push away from the blast that falls to nothing at the radius, as an impulse.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 d = transform.position - explosionPosition;
            float k = explosionRadius <= 0 ? 1 : Math.Max(0, 1 - d.magnitude / explosionRadius);
            AddForce(d.normalized * explosionForce * k * Time.fixedDeltaTime, ForceMode.Impulse);
        }

        public void MovePosition(Vector3 p) => _movePosition = p;
        public void MoveRotation(Quaternion q) => _moveRotation = q;

        internal void Integrate(float dt)
        {
            if (_movePosition.HasValue)
                transform.position = _movePosition.Value;
            if (_moveRotation.HasValue)
                transform.rotation = _moveRotation.Value;
            _movePosition = null;
            _moveRotation = null;
            if (isKinematic)
            {
                _force = Vector3.zero;
                return;
            }
            var wheels = gameObject.GetComponentsInChildren<WheelCollider>();
            bool grounded = wheels.Length > 0 ? wheels.Any(w => w.isGrounded)
                : Physics.Cast(transform.position + Vector3.up * 0.5f, Vector3.down, 0.55f, ~0, c => c.attachedRigidbody == this, out _);
            Vector3 acceleration = _force / mass + (useGravity && !grounded ? Physics.gravity : Vector3.zero);
            foreach (var w in wheels.Where(w => w.isGrounded))
                acceleration += transform.forward * (w.motorTorque / Math.Max(w.radius, 0.01f)) / mass
                    - velocity * Math.Min(1, w.brakeTorque / 8000f) / dt / wheels.Length;
            _force = Vector3.zero;
            velocity = (velocity + acceleration * dt) * Math.Max(0, 1 - drag * dt);
            if (grounded && velocity.y < 0)
                velocity.y = 0;
            transform.position += velocity * dt;
            if (angularVelocity.sqrMagnitude > 0)
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * Mathf.Rad2Deg * dt, angularVelocity) * transform.rotation;
        }
    }

    [Serializable]
    public struct JointSpring
    {
        public float spring;
        public float damper;
        public float targetPosition;
    }

    /// <summary>Grounded when a collider other than its own vehicle's lies within radius and suspension below it.</summary>
    public class WheelCollider : Collider
    {
        private float _roll;

        public float radius = 0.5f;
        public float suspensionDistance = 0.3f;
        public JointSpring suspensionSpring = new JointSpring { spring = 35000, damper = 4500, targetPosition = 0.5f };
        public float motorTorque;
        public float brakeTorque;
        public float steerAngle;
        public float mass = 20;

        internal override float Intersect(Vector3 origin, Vector3 direction, out Vector3 normal)
        {
            normal = Vector3.up;
            return -1;
        }

        private bool Ground(out RaycastHit hit)
        {
            var body = attachedRigidbody;
            return Physics.Cast(transform.position, -transform.up, radius + suspensionDistance, ~0,
                c => c is WheelCollider || body != null && c.attachedRigidbody == body, out hit);
        }

        public bool isGrounded => enabled && gameObject.activeInHierarchy && Ground(out _);

        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = Ground(out var hit) ? transform.position - transform.up * (hit.distance - radius) : transform.position - transform.up * suspensionDistance;
            var body = attachedRigidbody;
            if (body != null)
                _roll += Vector3.Dot(body.velocity, transform.forward) / Math.Max(radius, 0.01f) * Time.deltaTime * Mathf.Rad2Deg;
            quat = transform.rotation * Quaternion.Euler(_roll % 360, steerAngle, 0);
        }
    }
}

// Unity engine stand-in: plain physics: box colliders, raycasts with layer masks (a ray starting inside a
// collider does not hit it), rigidbodies integrated each fixed step that rest on wheels or on the collider below them,
// and wheel colliders that find the ground below them.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public abstract class Collider : Component
    {
        public Rigidbody attachedRigidbody => gameObject.GetComponentInParent<Rigidbody>();

        /// <summary>Distance along the ray to the surface, or a negative number when the ray misses.</summary>
        internal abstract float Intersect(Vector3 origin, Vector3 direction);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override float Intersect(Vector3 origin, Vector3 direction)
        {
            Vector3 s = Vector3.Scale(transform.lossyScale, size) / 2;
            Quaternion inv = Quaternion.Inverse(transform.rotation);
            Vector3 o = inv * (origin - transform.TransformPoint(center));
            Vector3 d = inv * direction;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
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
                    near = t1;
                far = Math.Min(far, t2);
                if (near > far)
                    return -1;
            }
            if (far < 0 || near < 0)
                return -1;
            return near;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Cast(origin, direction, maxDistance, layerMask, null, out hitInfo);

        internal static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, Func<Collider, bool> skip, out RaycastHit hitInfo)
        {
            hitInfo = default;
            direction = direction.normalized;
            float best = float.PositiveInfinity;
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if ((layerMask & 1 << c.gameObject.layer) == 0 || skip != null && skip(c))
                    continue;
                float d = c.Intersect(origin, direction);
                if (d >= 0 && d <= maxDistance && d < best)
                {
                    best = d;
                    hitInfo = new RaycastHit { point = origin + direction * d, distance = d, collider = c };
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

    public class Rigidbody : Component
    {
        private Vector3 _force;
        private Vector3? _movePosition;
        private Quaternion? _moveRotation;

        public Vector3 velocity;
        public float mass = 1;
        public float drag;
        public Vector3 centerOfMass;

        public Vector3 position { get => transform.position; set => transform.position = value; }

        public void AddForce(Vector3 force) => _force += force;

        /// <summary>A push away from the blast that falls to nothing at the radius, as an impulse.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 d = transform.position - explosionPosition;
            float k = explosionRadius <= 0 ? 1 : Math.Max(0, 1 - d.magnitude / explosionRadius);
            velocity += d.normalized * explosionForce * k * Time.fixedDeltaTime / mass;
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
            var wheels = gameObject.GetComponentsInChildren<WheelCollider>();
            bool grounded = wheels.Length > 0 ? wheels.Any(w => w.isGrounded)
                : Physics.Cast(transform.position + Vector3.up * 0.5f, Vector3.down, 0.55f, ~0, c => c.attachedRigidbody == this, out _);
            Vector3 acceleration = _force / mass + (!grounded ? new Vector3(0, -9.81f, 0) : Vector3.zero);
            foreach (var w in wheels.Where(w => w.isGrounded))
                acceleration += transform.forward * (w.motorTorque / Math.Max(w.radius, 0.01f)) / mass
                    - velocity * Math.Min(1, w.brakeTorque / 8000f) / dt / wheels.Length;
            _force = Vector3.zero;
            velocity = (velocity + acceleration * dt) * Math.Max(0, 1 - drag * dt);
            if (grounded && velocity.y < 0)
                velocity.y = 0;
            transform.position += velocity * dt;
        }
    }

    [Serializable]
    public struct JointSpring
    {
        public float spring;
    }

    /// <summary>Grounded when a collider other than its own vehicle's lies within radius and suspension below it.</summary>
    public class WheelCollider : Collider
    {
        private float _roll;

        public float radius = 0.5f;
        public float suspensionDistance = 0.3f;
        public JointSpring suspensionSpring = new JointSpring { spring = 35000 };
        public float motorTorque;
        public float brakeTorque;

        internal override float Intersect(Vector3 origin, Vector3 direction) => -1;

        private bool Ground(out RaycastHit hit)
        {
            var body = attachedRigidbody;
            return Physics.Cast(transform.position, -transform.up, radius + suspensionDistance, ~0,
                c => c is WheelCollider || body != null && c.attachedRigidbody == body, out hit);
        }

        public bool isGrounded => gameObject.activeInHierarchy && Ground(out _);

        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = Ground(out var hit) ? transform.position - transform.up * (hit.distance - radius) : transform.position - transform.up * suspensionDistance;
            var body = attachedRigidbody;
            // The roll advances on every call, so two calls in one frame turn the wheel twice as
            // far; Unity reports the rotation from its physics step instead.
            if (body != null)
                _roll += Vector3.Dot(body.velocity, transform.forward) / Math.Max(radius, 0.01f) * Time.deltaTime * Mathf.Rad2Deg;
            quat = transform.rotation * Quaternion.Euler(_roll % 360, 0, 0);
        }
    }
}

// Stand-in for Unity's physics components (the Unity engine is not available here): there is no simulation; colliders
// keep their bounds and collision and trigger messages reach components when the host sends them. Forces change a
// rigidbody's velocity at once, as one fixed step of the force would; queries are in PhysicsQueries.cs.
namespace UnityEngine
{
    /// <summary>
    /// Physics components that only keep state: colliders give world bounds from their transform,
    /// and rigidbodies turn each added force into an immediate change of velocity (and, at a
    /// position, of angular velocity) through VelocityChange or its 2D inline form, doing nothing
    /// for kinematic bodies.
    /// </summary>
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public Collider2D collider { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.Scale(transform.lossyScale, Vector3.one)); }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            // The size ignores rotation, so a rotated box keeps the bounds of an unrotated one,
            // unlike Unity, whose bounds enclose the rotated box.
            get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(transform.lossyScale, size)); }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        public override Bounds bounds
        {
            get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(transform.lossyScale, Vector3.one * radius * 2f)); }
        }
    }

    public class Collision
    {
        public Collider collider { get; set; }
        public Vector3 relativeVelocity { get; set; }
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];

        public GameObject gameObject
        {
            get { return collider == null ? null : collider.gameObject; }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        private bool _sleeping;

        public bool IsSleeping()
        {
            return _sleeping;
        }

        public void Sleep()
        {
            _sleeping = true;
            velocity = Vector3.zero;
            angularVelocity = Vector3.zero;
        }

        public void WakeUp()
        {
            _sleeping = false;
        }

        /// <summary>The change of velocity a force gives in one fixed step (Force, Acceleration) or at once (Impulse, VelocityChange).</summary>
        private Vector3 VelocityChange(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: return force / mass * Time.fixedDeltaTime;
                case ForceMode.Acceleration: return force * Time.fixedDeltaTime;
                case ForceMode.Impulse: return force / mass;
                default: return force;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
            {
                return;
            }
            WakeUp();
            velocity += VelocityChange(force, mode);
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            AddForce(transform.TransformDirection(force), mode);
        }

        /// <summary>The force moves the body and turns it about its position (the inertia is taken as the mass).</summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            if (!isKinematic)
            {
                angularVelocity += VelocityChange(Vector3.Cross(position - transform.position, force), mode);
            }
        }

        /// <summary>Pushes the body away from the explosion (moved down by upwardsModifier), falling off to nothing at the radius.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            var from = explosionPosition - Vector3.up * upwardsModifier;
            var direction = transform.position - from;
            var distance = direction.magnitude;
            if (explosionRadius > 0f && distance > explosionRadius)
            {
                return;
            }
            var scale = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            AddForce(direction.normalized * explosionForce * scale, mode);
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        public Rigidbody2D attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody2D>(); }
        }

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.TransformPoint(offset), transform.lossyScale); }
        }

        // Only x and y count, as in a 2D world.
        public bool OverlapPoint(Vector2 point)
        {
            // This tests the bounds rectangle, so for a CircleCollider2D a point in a corner of
            // its bounding square counts, unlike Unity, which tests the circle itself.
            var b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        public override Bounds bounds
        {
            get { return new Bounds(transform.TransformPoint(offset), Vector3.Scale(transform.lossyScale, new Vector3(size.x, size.y, 0f))); }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        public override Bounds bounds
        {
            get
            {
                var scale = transform.lossyScale;
                var diameter = radius * 2f * System.Math.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
                return new Bounds(transform.TransformPoint(offset), new Vector3(diameter, diameter, 0f));
            }
        }
    }

    public class Collision2D
    {
        public Collider2D collider { get; set; }
        public Vector2 relativeVelocity { get; set; }
        public ContactPoint2D[] contacts { get; set; } = new ContactPoint2D[0];

        public GameObject gameObject
        {
            get { return collider == null ? null : collider.gameObject; }
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float gravityScale { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        private bool _sleeping;

        public void Sleep()
        {
            _sleeping = true;
            velocity = Vector2.zero;
            angularVelocity = 0f;
        }

        public void WakeUp()
        {
            _sleeping = false;
        }

        /// <summary>Force changes the velocity by one fixed step of the force, Impulse at once.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (isKinematic)
            {
                return;
            }
            WakeUp();
            velocity += force / mass * (mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f);
        }

        public void AddRelativeForce(Vector2 relativeForce, ForceMode2D mode = ForceMode2D.Force)
        {
            AddForce(transform.TransformDirection(relativeForce), mode);
        }

        /// <summary>The force moves the body and turns it about its position (the inertia is taken as the mass).</summary>
        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
        {
            AddForce(force, mode);
            if (!isKinematic)
            {
                var arm = position - (Vector2)transform.position;
                angularVelocity += (arm.x * force.y - arm.y * force.x) / mass * (mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f) * Mathf.Rad2Deg;
            }
        }
    }
}

// Stand-in for UnityEngine.CharacterController (the Unity engine is not available here): Move slides the capsule by the
// motion and stops it on top of the enabled, non-trigger colliders under it (by their bounds), which makes it grounded
// and sends OnControllerColliderHit; walls and ceilings do not stop it.
using System.Linq;

namespace UnityEngine
{
    [System.Flags]
    public enum CollisionFlags { None = 0, Sides = 1, CollidedSides = 1, Above = 2, CollidedAbove = 2, Below = 4, CollidedBelow = 4 }

    public class ControllerColliderHit
    {
        public CharacterController controller { get; set; }
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Vector3 moveDirection { get; set; }
        public float moveLength { get; set; }
    }

    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float height { get; set; } = 2f;
        public float radius { get; set; } = 0.5f;
        /// <summary>
        /// Move never reads slopeLimit in this stub, while in Unity slopes steeper than it stop the
        /// controller.
        /// </summary>
        public float slopeLimit { get; set; } = 45f;
        public float stepOffset { get; set; } = 0.3f;
        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }

        public override Bounds bounds
        {
            get { return new Bounds(transform.TransformPoint(center), new Vector3(radius * 2f, height, radius * 2f)); }
        }

        public CollisionFlags Move(Vector3 motion)
        {
            var start = transform.position;
            var target = start + motion;
            var bottomOffset = center.y - height * 0.5f;
            var flags = CollisionFlags.None;
            Collider ground = null;
            foreach (var other in Physics.Colliders<Collider>(Physics.AllLayers).Where(c => c.enabled && !c.isTrigger && c.gameObject != gameObject))
            {
                var b = other.bounds;
                var over = target.x + radius > b.min.x && target.x - radius < b.max.x && target.z + radius > b.min.z && target.z - radius < b.max.z;
                var top = b.max.y;
                if (over && start.y + bottomOffset >= top - stepOffset && target.y + bottomOffset <= top)
                {
                    target.y = top - bottomOffset;
                    flags |= CollisionFlags.Below;
                    ground = other;
                }
            }
            transform.position = target;
            velocity = Time.deltaTime > 0f ? (target - start) / Time.deltaTime : Vector3.zero;
            collisionFlags = flags;
            isGrounded = (flags & CollisionFlags.Below) != 0;
            if (ground != null)
            {
                // The hit normal is always straight up in this stub, while Unity gives the surface
                // normal at the contact point.
                gameObject.SendMessage("OnControllerColliderHit", new ControllerColliderHit
                {
                    controller = this, collider = ground, point = new Vector3(target.x, target.y + bottomOffset, target.z),
                    normal = Vector3.up, moveDirection = motion.normalized, moveLength = motion.magnitude,
                }, SendMessageOptions.DontRequireReceiver);
            }
            return flags;
        }
    }
}

// Stand-in for Unity's physics queries (the Unity engine is not available here): rays and sphere or circle casts are
// tested against the bounds of the enabled colliders of active objects, on the layers of the mask; a 3D ray that
// starts inside a collider does not hit it, a 2D ray does (at distance 0), as in Unity.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// All 3D casts reach SphereCastAll and all 2D casts reach CircleCastAll, with radius 0 for
    /// rays. Each grows every matching collider's bounds by the radius, finds the entry with the
    /// slab test in Cast.Enter and sorts the hits by distance; single-hit forms take the first.
    /// </summary>
    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }

        public Rigidbody rigidbody
        {
            get { return collider == null ? null : collider.attachedRigidbody; }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }

        public Rigidbody2D rigidbody
        {
            get { return collider == null ? null : collider.attachedRigidbody; }
        }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int AllLayers = ~0;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return SphereCast(origin, 0f, direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return SphereCast(ray.origin, 0f, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return SphereCastAll(origin, 0f, direction, maxDistance, layerMask);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return SphereCastAll(ray.origin, 0f, ray.direction, maxDistance, layerMask);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return SphereCast(ray.origin, radius, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = SphereCastAll(origin, radius, direction, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return SphereCastAll(ray.origin, radius, ray.direction, maxDistance, layerMask);
        }

        /// <summary>Every collider the moving sphere meets within maxDistance, nearest first.</summary>
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            var dir = direction.normalized;
            foreach (var collider in Colliders<Collider>(layerMask).Where(c => c.enabled))
            {
                var b = collider.bounds;
                // This sweeps the sphere as a cube of side 2·radius, so near edges and corners it
                // reports hits that a real sphere would meet later or miss, unlike Unity, which
                // sweeps the true sphere.
                var grown = new Bounds(b.center, b.size + Vector3.one * radius * 2f);
                if (Cast.Enter(origin, dir, grown, false, out var distance, out var normal) && distance <= maxDistance)
                {
                    hits.Add(new RaycastHit { collider = collider, distance = distance, normal = normal, point = origin + dir * distance - normal * radius });
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        internal static IEnumerable<T> Colliders<T>(int layerMask) where T : Component
        {
            return EngineLoop.gameObjects.ToList().Where(go => !go.destroyed && go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
                .SelectMany(go => go.GetComponents<T>()).Where(c => !c.destroyed);
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~Physics.IgnoreRaycastLayer;

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return CircleCast(origin, 0f, direction, distance, layerMask);
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return CircleCastAll(origin, 0f, direction, distance, layerMask);
        }

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return CircleCastAll(origin, radius, direction, distance, layerMask).FirstOrDefault();
        }

        /// <summary>Every 2D collider the moving circle meets within distance, nearest first (the z of the bounds is ignored).</summary>
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit2D>();
            var dir = ((Vector3)direction).normalized;
            foreach (var collider in Physics.Colliders<Collider2D>(layerMask).Where(c => c.enabled))
            {
                var b = collider.bounds;
                // As in the 3D cast, the circle is swept as a square, so corners are hit sooner
                // than Unity's true circle would hit them.
                var grown = new Bounds(new Vector3(b.center.x, b.center.y, 0f), new Vector3(b.size.x + radius * 2f, b.size.y + radius * 2f, 1f));
                if (Cast.Enter(origin, dir, grown, true, out var at, out var normal) && at <= distance)
                {
                    var centre = (Vector3)origin + dir * at;
                    hits.Add(new RaycastHit2D
                    {
                        collider = collider, distance = at, normal = normal, point = centre - normal * radius,
                        fraction = float.IsInfinity(distance) || distance == 0f ? 0f : at / distance,
                    });
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }

    internal static class Cast
    {
        /// <summary>Where a ray enters a box (slab test) and the normal of the face it enters by; a ray starting inside hits at 0 when inside counts.</summary>
        public static bool Enter(Vector3 origin, Vector3 dir, Bounds box, bool inside, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            var enter = float.NegativeInfinity;
            var exit = float.PositiveInfinity;
            float[] min = { box.min.x, box.min.y, box.min.z };
            float[] max = { box.max.x, box.max.y, box.max.z };
            float[] from = { origin.x, origin.y, origin.z };
            float[] along = { dir.x, dir.y, dir.z };
            for (var axis = 0; axis < 3; axis++)
            {
                var o = from[axis];
                var d = along[axis];
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (o < min[axis] || o > max[axis])
                    {
                        return false;
                    }
                    continue;
                }
                var t1 = (min[axis] - o) / d;
                var t2 = (max[axis] - o) / d;
                var near = System.Math.Min(t1, t2);
                var far = System.Math.Max(t1, t2);
                if (near > enter)
                {
                    enter = near;
                    var side = d > 0f ? -1f : 1f;
                    normal = new Vector3(axis == 0 ? side : 0f, axis == 1 ? side : 0f, axis == 2 ? side : 0f);
                }
                exit = System.Math.Min(exit, far);
            }
            if (enter > exit || exit < 0f)
            {
                return false;
            }
            if (enter < 0f)
            {
                if (!inside)
                {
                    return false;
                }
                enter = 0f;
                normal = -dir;
            }
            distance = enter;
            return true;
        }
    }
}

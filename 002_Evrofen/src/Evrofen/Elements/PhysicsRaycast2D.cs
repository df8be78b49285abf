/*
 * When Raycast fires, casts a 2D ray from the stored SetSource and SetDirection values using the
 * inherited MaxDistance, Layers and CastAll settings, and reports through Result and RaycastHit.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "PhysicsRaycast2D", Path = "Physics/2D/Casts", Tooltip = "Perform 2D ray casting", Color = "#AEBCFFFF")]
    public class PhysicsRaycast2D : PhysicsCastAbstract<RaycastHit2D>
    {
        public INPUT_POINT<Vector2> SetSource = new INPUT_POINT<Vector2>();
        public INPUT_POINT<Vector2> SetDirection = new INPUT_POINT<Vector2>();
        public INPUT_POINT Raycast = new INPUT_POINT();

        private Vector3 _source;
        private Vector3 _direction;

        public override void Constructor()
        {
            Raycast.Handler = RaycastHandler;
            SetSource.Handler = SetSourceHandler;
            SetDirection.Handler = SetDirectionHandler;
        }

        private void SetSourceHandler(Vector2 value)
        {
            _source = value;
        }

        private void SetDirectionHandler(Vector2 value)
        {
            _direction = value;
        }

        private void RaycastHandler()
        {
            // Single mode executes RaycastHit only on a hit, since a miss yields a hit with a null
            // collider; Result is executed either way.
            if (!CastAll)
            {
                RaycastHit2D hit = Physics2D.Raycast(_source, _direction, MaxDistance, Layers.value);
                bool result = hit.collider != null;

                Result.Execute(result);

                if (result)
                {
                    RaycastHit.Execute(hit);
                }
            }
            else
            {
                // All mode executes Result first, then RaycastHit once per hit in array order;
                // with no hits only Result(false) fires.
                RaycastHit2D[] hits = Physics2D.RaycastAll(_source, _direction, MaxDistance, Layers.value);
                Result.Execute(hits.Length > 0);

                foreach (var hit in hits)
                {
                    RaycastHit.Execute(hit);
                }
            }
        }
    }
}

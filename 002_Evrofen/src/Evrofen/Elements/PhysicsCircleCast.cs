/*
 * Performs a 2D circle cast from values stored beforehand. SetRadius, SetSource and SetDirection
 * only store their value. The CircleCast input then runs the cast with the inherited CastAll,
 * MaxDistance and Layers settings, reporting through Result whether anything was hit and through
 * RaycastHit each hit, so the setters must fire before CircleCast for a cast to use new values.
 */
using UnityEngine;
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "PhysicsCircleCast", Path = "Physics/2D/Casts", Tooltip = "Cast a circle and determine intersections with it", Color = "#AEBCFFFF")]
    public class PhysicsCircleCast : PhysicsCastAbstract<RaycastHit2D>
    {
        public float DefaultRadius;

        public INPUT_POINT<float> SetRadius = new INPUT_POINT<float>();
        public INPUT_POINT<Vector2> SetSource = new INPUT_POINT<Vector2>();
        public INPUT_POINT<Vector2> SetDirection = new INPUT_POINT<Vector2>();
        public INPUT_POINT CircleCast = new INPUT_POINT();

        /// <summary>
        /// Assigned only from Vector2 input, so z is always 0, and it is dropped again when the
        /// value is passed back to Physics2D.
        /// </summary>
        private Vector3 _source;
        private Vector3 _direction;
        private float _radius;

        public override void Constructor()
        {
            CircleCast.Handler = RaycastHandler;
            SetRadius.Handler = SetRadiusHandler;
            SetSource.Handler = SetSourceHandler;
            SetDirection.Handler = SetDirectionHandler;
            // The radius starts at DefaultRadius and afterwards keeps the last SetRadius value;
            // until SetSource and SetDirection fire, source and direction stay zero vectors.
            _radius = DefaultRadius;
        }

        private void SetRadiusHandler(float value)
        {
            _radius = value;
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
            if (!CastAll)
            {
                RaycastHit2D hit = Physics2D.CircleCast(_source, _radius, _direction, MaxDistance, Layers.value);
                // A missed single cast returns a hit whose collider is null, which is how a miss
                // is detected here.
                bool result = hit.collider != null;

                Result.Execute(result);

                if (result)
                {
                    RaycastHit.Execute(hit);
                }
            }
            else
            {
                RaycastHit2D[] hits = Physics2D.CircleCastAll(_source, _radius, _direction, MaxDistance, Layers.value);
                // With no hits only Result(false) fires; otherwise RaycastHit runs once per hit,
                // in array order, after Result.
                Result.Execute(hits.Length > 0);

                foreach (var hit in hits)
                {
                    RaycastHit.Execute(hit);
                }
            }
        }
    }
}

/*
 * Sweeps a sphere of radius _radius along a ray and reports whether it hit, along with the hit
 * details. It has two modes: a whole Ray through SphereCastRay, or a stored source and direction
 * fired by the SphereCast signal. The radius starts at DefaultRadius and SetRadius replaces it in
 * either mode. CastAll, MaxDistance, Layers, Result and RaycastHit come from PhysicsCastAbstract.
 */
using System.Collections.Generic;
using UnityEngine;
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "PhysicsSphereCast", Path = "Physics/3D/Casts", Tooltip = "Perform a sphere casting", Color = "#AEBCFFFF")]
    public class PhysicsSphereCast : PhysicsCastAbstract<RaycastHit>, IInputPointParse
    {
        public PhyicsRaycastType PhyicsRaycast;

        public float DefaultRadius;

        public INPUT_POINT<float> SetRadius = new INPUT_POINT<float>();

        public INPUT_POINT<Ray> SphereCastRay = new INPUT_POINT<Ray>();

        public INPUT_POINT<Vector3> SetSource = new INPUT_POINT<Vector3>();

        public INPUT_POINT<Vector3> SetDirection = new INPUT_POINT<Vector3>();

        public INPUT_POINT SphereCast = new INPUT_POINT();

        private Vector3 _source;

        private Vector3 _direction;

        /// <summary>
        /// Radius, source and direction persist between casts. Source and direction start at
        /// Vector3.zero until they are set.
        /// </summary>
        private float _radius;

        public override void Constructor()
        {
            SphereCastRay.Handler = RaycastRayHandler;
            SphereCast.Handler = RaycastHandler;
            SetRadius.Handler = SetRadiusHandler;
            SetSource.Handler = SetSourceHandler;
            SetDirection.Handler = SetDirectionHandler;
            // DefaultRadius is copied only here, so editing it afterward changes nothing. A value
            // from SetRadius replaces it until the next SetRadius.
            _radius = DefaultRadius;
        }

        private void RaycastRayHandler(Ray value)
        {
            // In single mode Result fires first, then RaycastHit follows only when there is a hit.
            if (!CastAll)
            {
                RaycastHit hit;
                bool isHit = Physics.SphereCast(value, _radius, out hit, MaxDistance, Layers.value);
                Result.Execute(isHit);
                if (isHit)
                {
                    RaycastHit.Execute(hit);
                }
            }
            else
            {
                // With CastAll, Result is true if any collider was touched, then RaycastHit fires
                // once per hit. For example, a sphere of radius 0.5 grazing two colliders gives
                // two RaycastHit outputs.
                RaycastHit[] hitArr = Physics.SphereCastAll(value, _radius, MaxDistance, Layers.value);
                Result.Execute(hitArr.Length > 0);
                foreach (RaycastHit hit in hitArr)
                {
                    RaycastHit.Execute(hit);
                }
            }
        }

        private void SetRadiusHandler(float value)
        {
            _radius = value;
        }

        private void SetSourceHandler(Vector3 value)
        {
            _source = value;
        }

        private void SetDirectionHandler(Vector3 value)
        {
            _direction = value;
        }

        private void RaycastHandler()
        {
            if (!CastAll)
            {
                RaycastHit hit;
                // This mirrors RaycastRayHandler, but the sweep starts from the stored _source and
                // _direction.
                bool isHit = Physics.SphereCast(_source, _radius, _direction, out hit, MaxDistance, Layers.value);
                Result.Execute(isHit);
                if (isHit)
                {
                    RaycastHit.Execute(hit);
                }
            }
            else
            {
                RaycastHit[] hitArr = Physics.SphereCastAll(_source, _radius, _direction, MaxDistance, Layers.value);
                Result.Execute(hitArr.Length > 0);
                foreach (RaycastHit hit in hitArr)
                {
                    RaycastHit.Execute(hit);
                }
            }
        }

        public Dictionary<string, object> GetInputPoints()
        {
            Dictionary<string, object> points = new Dictionary<string, object>();
            // SetRadius is listed in every mode because both cast paths read _radius. The
            // SphereCast input is listed under the key Raycast.
            points.Add("SetRadius", SetRadius);
            switch (PhyicsRaycast)
            {
                case PhyicsRaycastType.ByRay:
                    points.Add("SphereCastRay", SphereCastRay);
                    break;
                case PhyicsRaycastType.ByDirection:
                    points.Add("SetSource", SetSource);
                    points.Add("SetDirection", SetDirection);
                    points.Add("Raycast", SphereCast);
                    break;
            }

            return points;
        }
    }
}

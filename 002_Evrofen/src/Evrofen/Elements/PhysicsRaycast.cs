/*
 * Graph element that casts a 3D ray and reports whether it hit, along with the hit details. The
 * ray either arrives whole through RaycastRay, or is built from a source and direction that
 * SetSource and SetDirection store and that the Raycast signal then fires. PhyicsRaycast picks
 * which of these inputs GetInputPoints exposes. CastAll, MaxDistance, Layers, Result and the
 * RaycastHit output come from PhysicsCastAbstract.
 */
using System.Collections.Generic;
using UnityEngine;
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "PhysicsRaycast", Path = "Physics/3D/Casts", Tooltip = "Perform a ray casting", Color = "#AEBCFFFF")]
    public class PhysicsRaycast : PhysicsCastAbstract<RaycastHit>, IInputPointParse
    {
        public PhyicsRaycastType PhyicsRaycast;

        public INPUT_POINT<Ray> RaycastRay = new INPUT_POINT<Ray>();

        public INPUT_POINT<Vector3> SetSource = new INPUT_POINT<Vector3>();

        public INPUT_POINT<Vector3> SetDirection = new INPUT_POINT<Vector3>();

        public INPUT_POINT Raycast = new INPUT_POINT();

        /// <summary>
        /// Source and direction persist between casts and start at Vector3.zero until their inputs
        /// fire. One SetSource and one SetDirection can therefore serve many Raycast signals.
        /// </summary>
        private Vector3 _source;

        private Vector3 _direction;

        public override void Constructor()
        {
            RaycastRay.Handler = RaycastRayHandler;
            Raycast.Handler = RaycastHandler;
            SetSource.Handler = SetSourceHandler;
            SetDirection.Handler = SetDirectionHandler;
        }

        private void RaycastRayHandler(Ray value)
        {
            // In single mode Result fires first, and RaycastHit follows only when something was
            // hit. A miss sends Result(false) alone.
            if (!CastAll)
            {
                RaycastHit hit;
                bool isHit = Physics.Raycast(value, out hit, MaxDistance, Layers.value);
                Result.Execute(isHit);
                if (isHit)
                {
                    RaycastHit.Execute(hit);
                }
            }
            else
            {
                // With CastAll, Result is true when the array is non-empty, and RaycastHit fires
                // once per hit. For example, three hits give Result(true) followed by three
                // RaycastHit outputs.
                RaycastHit[] hitArr = Physics.RaycastAll(value, MaxDistance, Layers.value);
                Result.Execute(hitArr.Length > 0);
                foreach (RaycastHit hit in hitArr)
                {
                    RaycastHit.Execute(hit);
                }
            }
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
                // This is the same logic as RaycastRayHandler, but the ray comes from the stored
                // _source and _direction instead of a passed Ray.
                bool isHit = Physics.Raycast(_source, _direction, out hit, MaxDistance, Layers.value);
                Result.Execute(isHit);
                if (isHit)
                {
                    RaycastHit.Execute(hit);
                }
            }
            else
            {
                RaycastHit[] hitArr = Physics.RaycastAll(_source, _direction, MaxDistance, Layers.value);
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
            // Only the inputs of the chosen mode are listed. A mode matched by neither case yields
            // an empty dictionary.
            switch (PhyicsRaycast)
            {
                case PhyicsRaycastType.ByRay:
                    points.Add("RaycastRay", RaycastRay);
                    break;
                case PhyicsRaycastType.ByDirection:
                    points.Add("SetSource", SetSource);
                    points.Add("SetDirection", SetDirection);
                    points.Add("Raycast", Raycast);
                    break;
            }

            return points;
        }
    }
}

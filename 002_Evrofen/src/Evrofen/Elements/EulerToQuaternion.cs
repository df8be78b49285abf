/*
 * Converts each Vector3 of Euler angles into a Quaternion with Unity's Quaternion.Euler and sends
 * it on Quater, one output per input.
 */
namespace Evrofen.Elements
{
    using DorvoRix;
    using UnityEngine;

    [ElementDefinition(Name = "EulerToQuaternion", Path = "Utils/Typecast", Tooltip = "Parse Euler angles to quaternion", Color = "#FFEB04FF")]
    public class EulerToQuaternion : Element
    {
        public INPUT_POINT<Vector3> Euler = new INPUT_POINT<Vector3>();
        public OUTPUT_POINT<Quaternion> Quater = new OUTPUT_POINT<Quaternion>();

        public override void Constructor()
        {
            Euler.Handler = EulerHandler;
        }

        void EulerHandler(Vector3 value)
        {
            // Angles are read in degrees, so (0, 90, 0) is a quarter turn about Y.
            Quater.Execute(Quaternion.Euler(value));
        }
    }
}

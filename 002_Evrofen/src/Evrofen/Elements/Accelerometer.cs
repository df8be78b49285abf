/*
 * Scales the device's acceleration per axis and emits it: a pulse on Get reads Input.acceleration,
 * multiplies each component by the matching Format component and sends the result out through
 * Direction.
 */
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinition(
        Name = "Accelerometer",
        Path = "Input/Classic",
        Tooltip = "Handle accelerometer data")]
    public class Accelerometer : VSCore.Element
    {
        public VSCore.INPUT_POINT Get = new VSCore.INPUT_POINT();
        public VSCore.OUTPUT_POINT<Vector3> Direction = new VSCore.OUTPUT_POINT<Vector3>();
        [ViewInDiagram]
        public Vector3 Format = new Vector3(1, 0, -1);

        public Accelerometer()
        {
        }

        public override void Constructor()
        {
            Get.Handler = () => { Direction.Execute(new Vector3(Input.acceleration.x * Format.x, Input.acceleration.y * Format.y, Input.acceleration.z * Format.z)); };
        }
    }
}

/*
 * Multiplies degrees by a constant to get radians; for example 180 gives about 3.14159 and 90
 * gives about 1.5708.
 */
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinitionAttribute(Name = "MathDegToRad", Path = "Math/Simple", Tooltip = "Convert the input value in degrees to radians", Color = "#FFEB04FF")]
    public class MathDegToRad : MathSingleOperationAbstract<float>
    {
        protected override float Operation(float value) => 0.0174532924f * value;
    }
}

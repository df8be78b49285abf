/*
 * Converts an incoming float to int with a C# cast, which truncates toward zero (2.9 gives 2, -2.9
 * gives -2), and sends it on ReturnValue.
 */
namespace Evrofen.Elements
{
    using DorvoRix;

    [ElementDefinition(Name = "FloatToInt", Path = "Utils/Typecast", Tooltip = "Parse float to int", Color = "#FFEB04FF")]
    public class FloatToInt : CastToTypeAbstract<float>
    {
        public OUTPUT_POINT<int> ReturnValue = new OUTPUT_POINT<int>();

        protected override bool CastValue(float value)
        {
            ReturnValue.Execute((int)value);

            return true;
        }
    }
}

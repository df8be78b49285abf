/*
 * Turns each Color arriving on the input into a hex string with Unity's ColorUtility and sends it
 * on Html; WithAlpha picks six-digit RGB or eight-digit RGBA output.
 */
namespace Evrofen.Elements
{
    using DorvoRix;
    using UnityEngine;

    [ElementDefinition(Name = "ColorToHtml", Path = "Utils/Typecast", Tooltip = "Parse Color to html format", Color = "#FFEB04FF")]
    public class ColorToHtml : Element
    {
        [ViewInDiagram]
        public bool WithAlpha;

        public INPUT_POINT<Color> Color = new INPUT_POINT<Color>();
        public OUTPUT_POINT<string> Html = new OUTPUT_POINT<string>();

        public override void Constructor()
        {
            Color.Handler = ColorHandler;
        }

        void ColorHandler(Color value)
        {
            // Opaque red gives "FF0000" without alpha and "FF0000FF" with it; neither form has a
            // leading '#'.
            if (this.WithAlpha)
            {
                Html.Execute(ColorUtility.ToHtmlStringRGBA(value));
            }
            else
            {
                Html.Execute(ColorUtility.ToHtmlStringRGB(value));
            }
        }
    }
}

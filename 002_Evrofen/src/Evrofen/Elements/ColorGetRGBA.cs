/*
 * Splits an incoming Color into four float outputs; Constructor routes the Get input to
 * GetHandler, which passes on the color's r, g, b and a fields.
 */
using UnityEngine;
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "ColorGetRGBA", Path = "Math/Color", Tooltip = "Return RGBA data from Color", Color = "#FFEB04FF")]
    public class ColorGetRGBA : Element
    {
        public OUTPUT_POINT<float> R = new OUTPUT_POINT<float>();
        public OUTPUT_POINT<float> G = new OUTPUT_POINT<float>();
        public OUTPUT_POINT<float> B = new OUTPUT_POINT<float>();
        public OUTPUT_POINT<float> A = new OUTPUT_POINT<float>();

        public INPUT_POINT<Color> Get = new INPUT_POINT<Color>();

        public override void Constructor()
        {
            Get.Handler = GetHandler;
        }

        void GetHandler(Color value)
        {
            // Channels fire one after another in R, G, B, A order, each carrying the unchanged
            // component.
            R.Execute(value.r);
            G.Execute(value.g);
            B.Execute(value.b);
            A.Execute(value.a);
        }
    }
}

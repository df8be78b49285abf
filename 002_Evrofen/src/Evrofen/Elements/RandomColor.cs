/*
 * On each Random trigger, emits a Color with random red, green and blue, and a random alpha only
 * when IncludeAlpha is set.
 */
using UnityEngine;
using DorvoRix;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "RandomColor", Path = "Math/Random", Tooltip = "Return random color value", Color = "#FFEB04FF")]
    public class RandomColor : Element
    {
        public bool IncludeAlpha;
        public INPUT_POINT Random = new INPUT_POINT();
        public OUTPUT_POINT<Color> Result = new OUTPUT_POINT<Color>();
        
        public override void Constructor()
        {
            Random.Handler = RandomHandler;
        }

        void RandomHandler()
        {
            // Range(0, 100) / 100 gives a channel between 0 and 1; without IncludeAlpha, alpha is
            // fixed at 1, so colors are opaque.
            float r = UnityEngine.Random.Range(0f, 100f) / 100f;
            float g = UnityEngine.Random.Range(0f, 100f) / 100f;
            float b = UnityEngine.Random.Range(0f, 100f) / 100f;
            float a = (IncludeAlpha) ? UnityEngine.Random.Range(0f, 100f) / 100f : 1;

            Result.Execute(new Color(r, g, b, a));
        }
    }
}

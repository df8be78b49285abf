/*
 * Divides an incoming float by a maximum and clamps the ratio to 0..1. The maximum is reset to
 * DefaultMax by each Constructor call and is replaced at runtime by whatever SetMax last received.
 */
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinitionAttribute(Name = "MathNormalize", Path = "Math/Simple", Tooltip = "Normalize the input value relative to the given maximum", Color = "#FFEB04FF")]
    public class MathNormalize : MathSingleOperationAbstract<float>
    {
        public float DefaultMax;

        public INPUT_POINT<float> SetMax = new INPUT_POINT<float>();

        float _max;

        public override void Constructor()
        {
            base.Constructor();

            _max = DefaultMax;

            SetMax.Handler = SetMaxHandler;
        }
        void SetMaxHandler(float value) => _max = value;
        /// <summary>
        /// Example: with max 10, 4 gives 0.4, 15 gives 1 and -3 gives 0; with max 0, a positive
        /// input becomes infinity and so gives 1.
        /// </summary>
        protected override float Operation(float value) => Mathf.Clamp01(value / _max);
    }
}

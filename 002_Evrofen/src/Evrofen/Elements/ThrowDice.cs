/*
 * Picks one of several weighted values per throw. Constructor divides every border's Propability
 * by the total so the shares sum to 1, then sorts borders by share, smallest first. ThrowHandler
 * then draws a number and walks the list, subtracting shares until one covers it.
 */
using System.Collections.Generic;
using UnityEngine;
using DorvoRix;

namespace Evrofen.Elements
{
    [System.Serializable]
    public class DiceBorder
    {
        public float Value;
        public float Propability;
        [HideInInspector]
        public float NormalizePropability;
    }

    [ElementDefinition(Name = "ThrowDice", Path = "Math/Random", Tooltip = "Return a dice value with given probability", Color = "#FFEB04FF")]
    public class ThrowDice : Element
    {
        public INPUT_POINT Throw = new INPUT_POINT();
        public OUTPUT_POINT<float> Value = new OUTPUT_POINT<float>();

        public List<DiceBorder> Borders;

        public override void Constructor()
        {
            Throw.Handler = ThrowHandler;

            float propability_sum = 0;
            foreach (DiceBorder border in Borders)
            {
                propability_sum += border.Propability;
            }
            foreach (DiceBorder border in Borders)
            {
                border.NormalizePropability = border.Propability / propability_sum;
            }
            Borders.Sort((DiceBorder one, DiceBorder two) => { return one.NormalizePropability.CompareTo(two.NormalizePropability); });
        }

        void ThrowHandler()
        {
            // Range(1, 100) / 100 gives a draw from 0.01 to 1; e.g. weights 1 and 3 become 0.25
            // and 0.75, so a draw of 0.6 passes the first (0.6 > 0.25, leaving 0.35) and picks the
            // second value.
            float dice = UnityEngine.Random.Range(1f, 100f) / 100f;
            for (int i = 0; i < Borders.Count; i++)
            {
                DiceBorder border = Borders[i];
                if (dice <= border.NormalizePropability)
                {
                    Value.Execute(border.Value);
                    break;
                }
                else
                {
                    dice -= border.NormalizePropability;
                }
            }
        }
    }
}

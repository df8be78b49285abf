/*
 * Serializable RGBA struct that converts implicitly to and from UnityEngine.Color by copying the
 * four float channels unchanged, plus a set of named colour strings in hex form.
 */
using System;
using UnityEngine;

namespace Evrofen
{
    [Serializable]
    public struct VSEColor
    {
        public const string None = "";
        /// <summary>
        /// These constants are plain strings, not VSEColor values, and nothing in this struct
        /// parses them.
        /// </summary>
        public const string Red = "#FF0000FF";
        public const string Blue = "#0000FFFF";
        public const string Black = "#000000FF";
        public const string Cyan = "#00FFFFFF";
        public const string Green = "#00FF00FF";
        public const string Grey = "#808080FF";
        public const string Magenta = "#FF00FFFF";
        public const string Yellow = "#FFEB04FF";
        public const string LightGreen = "#97DD7FFF";
        public const string MiddleBlue = "#64A3FBFF";
        public const string LightBlue = "#AEBCFFFF";
        public const string DarkOrange = "#FF9900FF";
        public const string DarkCyan = "#00B5FFFF";
        public const string MiddleGreen = "#00FF86FF";
        public const string LimeGreen = "#A7DB2FFF";
        public const string LightMagenta = "#C27EFFFF";

        public float r;
        public float g;
        public float b;
        public float a;

        /// <summary>
        /// The conversions are implicit in both directions, so a VSEColor field can take a Color
        /// and be passed where a Color is expected without a cast; channel values are not clamped.
        /// </summary>
        public static implicit operator VSEColor(Color c)
        {
            return new VSEColor
            {
                r = c.r,
                g = c.g,
                b = c.b,
                a = c.a
            };
        }
        public static implicit operator Color(VSEColor c)
        {
            return new Color
            {
                r = c.r,
                g = c.g,
                b = c.b,
                a = c.a
            };
        }
    }
}

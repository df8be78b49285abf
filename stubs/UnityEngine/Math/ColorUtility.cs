// Stand-in for UnityEngine.ColorUtility (the Unity engine is not available here): the members this project calls, with Unity's documented behaviour.
using System;

namespace UnityEngine
{
    public static class ColorUtility
    {
        // Uppercase hex without "#", e.g. "FF8000" for (1, 0.5, 0, 1).
        public static string ToHtmlStringRGB(Color color)
        {
            return ToByte(color.r).ToString("X2") + ToByte(color.g).ToString("X2") + ToByte(color.b).ToString("X2");
        }

        public static string ToHtmlStringRGBA(Color color)
        {
            return ToHtmlStringRGB(color) + ToByte(color.a).ToString("X2");
        }

        // Each channel is clamped to 0..1 and scaled to 0..255, as when converting to Color32.
        private static byte ToByte(float value) => (byte)Math.Round(Mathf.Clamp01(value) * 255f);
    }
}

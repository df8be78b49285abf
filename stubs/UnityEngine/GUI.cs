// Stand-in for UnityEngine.GUI (the Unity engine is not available here): immediate-mode GUI is not drawn; the texts of
// the labels of the last OnGUI pass are kept, so that a test can read what the screen shows.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        internal static readonly List<string> labels = new List<string>();

        public static void Label(Rect position, string text, GUIStyle style)
        {
            labels.Add(text);
        }
    }
}

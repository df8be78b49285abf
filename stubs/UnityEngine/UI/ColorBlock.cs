// Stand-in for UnityEngine.UI.ColorBlock (the Unity engine is not available here): the tint a Selectable shows when it
// is not interactable, with Unity's default.
namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color disabledColor { get; set; }

        public static ColorBlock defaultColorBlock
        {
            get { return new ColorBlock { disabledColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 128f / 255f) }; }
        }
    }
}

// Stand-in for UnityEngine.SpriteRenderer (the Unity engine is not available here): keeps the sprite, tint and flips;
// nothing is drawn.
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }
}

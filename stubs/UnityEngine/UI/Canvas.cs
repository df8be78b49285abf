// Stand-in for UnityEngine.Canvas and CanvasRenderer (the Unity engine is not available here): markers of where UI
// lives; nothing is rendered.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
    }

    public sealed class CanvasRenderer : Component
    {
    }
}

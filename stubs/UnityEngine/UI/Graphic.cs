// Stand-in for UnityEngine.UI.Graphic (the Unity engine is not available here): the base of the UI pictures and texts;
// it keeps its colour and settings, and nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual void SetNativeSize()
        {
        }
    }
}

// Stand-in for UnityEngine.UI.CanvasScaler (the Unity engine is not available here): keeps the reference resolution;
// nothing is scaled.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
    }
}

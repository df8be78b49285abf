// Stand-in for UnityEngine.UI.LayoutGroup and GridLayoutGroup (the Unity engine is not available here): markers
// only; nothing lays out the children.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
    }
}

// Stand-in for UnityEngine.CanvasGroup (the Unity engine is not available here): alpha, interactable and
// blocksRaycasts for a UI subtree; a group that is not interactable makes the Selectables under it ignore input.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}

// Stand-in for UnityEngine.UI.Selectable (the Unity engine is not available here): the base of the controls; it takes
// input only while active, enabled, interactable and inside no CanvasGroup that turns interaction off.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, IPointerDownHandler
    {
        private Graphic _targetGraphic;

        public bool interactable { get; set; } = true;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;

        // Without one set, the control's own Graphic, as Unity picks when the control is made.
        public Graphic targetGraphic
        {
            get
            {
                if (_targetGraphic == null)
                {
                    _targetGraphic = GetComponent<Graphic>();
                }
                return _targetGraphic;
            }
            set { _targetGraphic = value; }
        }

        public Image image
        {
            get { return targetGraphic as Image; }
        }

        public virtual bool IsInteractable()
        {
            if (!interactable)
            {
                return false;
            }
            for (var t = transform; t != null; t = t.parent)
            {
                foreach (var group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        // Pressing a control selects it in the EventSystem.
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsInteractable() && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }
    }
}

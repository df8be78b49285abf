// Stand-in for UnityEngine.UI.ScrollRect (the Unity engine is not available here): the scroll position is kept as a
// normalized position in [0, 1] on each axis (nothing is laid out or moved); its scrollbars follow it and move it,
// and onValueChanged reports it in LateUpdate of a frame in which it changed, as Unity does. Dragging is not simulated.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        private ScrollRectEvent _onValueChanged;
        private Scrollbar _horizontalScrollbar;
        private Scrollbar _verticalScrollbar;
        private Vector2 _position = new Vector2(0f, 1f);
        private bool _moved;

        /// <summary>
        /// Only stored: unlike Unity, which moves the content as the position changes and derives
        /// the position from the content's size against the viewport, nothing here reads content.
        /// </summary>
        public RectTransform content { get; set; }

        public ScrollRectEvent onValueChanged
        {
            get { return UnityEventBase.Of(ref _onValueChanged, this); }
        }

        public Scrollbar horizontalScrollbar
        {
            get { return _horizontalScrollbar; }
            set { SetScrollbar(ref _horizontalScrollbar, value, SetHorizontalNormalizedPosition, 0); }
        }

        public Scrollbar verticalScrollbar
        {
            get { return _verticalScrollbar; }
            set { SetScrollbar(ref _verticalScrollbar, value, SetVerticalNormalizedPosition, 1); }
        }

        /// <summary>
        /// Unlike Unity, this stub has no verticalNormalizedPosition or normalizedPosition
        /// property, so the vertical position changes only through the vertical scrollbar.
        /// </summary>
        public float horizontalNormalizedPosition
        {
            get { return _position.x; }
            set { SetNormalizedPosition(value, 0); }
        }

        private void SetHorizontalNormalizedPosition(float value)
        {
            SetNormalizedPosition(value, 0);
        }

        private void SetVerticalNormalizedPosition(float value)
        {
            SetNormalizedPosition(value, 1);
        }

        private void SetNormalizedPosition(float value, int axis)
        {
            value = Mathf.Clamp01(value);
            if ((axis == 0 ? _position.x : _position.y) == value)
            {
                return;
            }
            if (axis == 0)
            {
                _position.x = value;
            }
            else
            {
                _position.y = value;
            }
            (axis == 0 ? _horizontalScrollbar : _verticalScrollbar)?.Set(value, false);
            _moved = true;
        }

        private void SetScrollbar(ref Scrollbar field, Scrollbar value, UnityAction<float> listener, int axis)
        {
            if (field != null)
            {
                field.onValueChanged.RemoveListener(listener);
            }
            field = value;
            if (field != null)
            {
                field.Set(axis == 0 ? _position.x : _position.y, false);
                if (isActiveAndEnabled)
                {
                    field.onValueChanged.AddListener(listener);
                }
            }
        }

        protected virtual void OnEnable()
        {
            _horizontalScrollbar?.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
            _verticalScrollbar?.onValueChanged.AddListener(SetVerticalNormalizedPosition);
        }

        protected virtual void OnDisable()
        {
            _horizontalScrollbar?.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
            _verticalScrollbar?.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
        }

        protected virtual void LateUpdate()
        {
            if (_moved)
            {
                _moved = false;
                onValueChanged.Invoke(_position);
            }
        }
    }
}

// Stand-in for UnityEngine.UI (Unity UI package): ScrollRect. It keeps its scroll position (normalized, 0..1) and
// runs onValueChanged when the position changes.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

        public RectTransform content
        {
            get => m_Content;
            set => m_Content = value;
        }

        public bool vertical
        {
            get => m_Vertical;
            set => m_Vertical = value;
        }

        public ScrollRectEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public Vector2 normalizedPosition
        {
            get => m_NormalizedPosition;
            set => SetPosition(value);
        }

        public float horizontalNormalizedPosition
        {
            get => m_NormalizedPosition.x;
            set => SetPosition(new Vector2(value, m_NormalizedPosition.y));
        }

        public float verticalNormalizedPosition
        {
            get => m_NormalizedPosition.y;
            set => SetPosition(new Vector2(m_NormalizedPosition.x, value));
        }

        private void SetPosition(Vector2 value)
        {
            if (value == m_NormalizedPosition) return;
            // Only stores the value and raises the event, while Unity's ScrollRect moves the
            // content to match.
            m_NormalizedPosition = value;
            m_OnValueChanged.Invoke(value);
        }
    }
}

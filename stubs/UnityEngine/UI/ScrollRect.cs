// Stand-in for UnityEngine.UI.ScrollRect: a drag moves the content along the allowed axes; no inertia or elasticity.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IDragHandler
    {
        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public Vector2 velocity { get; set; }

        public void StopMovement() { velocity = Vector2.zero; }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive() || !m_Content) return;
            // Unlike Unity, this stub ignores which button drags and needs no OnBeginDrag; it adds
            // the raw screen delta.
            Vector2 d = eventData.delta;
            if (!m_Horizontal) d.x = 0;
            if (!m_Vertical) d.y = 0;
            m_Content.anchoredPosition += d;
        }
    }
}

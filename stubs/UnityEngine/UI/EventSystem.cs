// Stand-in for UnityEngine.EventSystems: UIBehaviour, the EventSystem (current, drag threshold, selection),
// pointer event data and the handler interfaces. Input comes from the host, not from a device: it names the
// UI object under the finger with SetPointerOver.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        [SerializeField] int m_DragThreshold = 10;
        GameObject m_CurrentSelected, m_PointerOver;

        public static EventSystem current { get { s_Systems.RemoveAll(s => s == null); return s_Systems.Count > 0 ? s_Systems[0] : null; } }
        public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }
        public GameObject currentSelectedGameObject { get { return m_CurrentSelected ? m_CurrentSelected : null; } }
        /// <summary>
        /// Unity also sends deselect and select events; this only stores the object.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) { m_CurrentSelected = selected; }
        /// <summary>
        /// Unity raycasts at the pointer; this checks only the object given to SetPointerOver.
        /// </summary>
        public bool IsPointerOverGameObject() { return m_PointerOver && m_PointerOver.activeInHierarchy; }
        public void SetPointerOver(GameObject ui) { m_PointerOver = ui; }

        void OnEnable() { if (!s_Systems.Contains(this)) s_Systems.Add(this); }
        void OnDisable() { s_Systems.Remove(this); }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 delta { get; set; }
    }
}

// Stand-in for Unity's event system (UnityEngine.EventSystems): EventSystem.current answers whether
// a pointer is over the UI from the touches that the host marked; the pointer handler interface
// and its event data.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        static EventSystem active;

        /// <summary>The enabled event system; if there is none, a plain one on a new GameObject.</summary>
        public static EventSystem current
        {
            get
            {
                if (active == null || !active.isActiveAndEnabled)
                {
                    active = null;
                    foreach (var e in FindObjectsOfType<EventSystem>()) if (e.enabled) { active = e; break; }
                }
                if (active == null) active = new GameObject("EventSystem").AddComponent<EventSystem>();
                return active;
            }
        }

        void OnEnable() { active = this; }
        void OnDisable() { if (active == this) active = null; }

        /// <summary>Whether any pointer is over the UI this frame.</summary>
        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }
        public bool IsPointerOverGameObject(int pointerId) { return Input.IsOverUI(pointerId); }
    }

    public interface IEventSystemHandler { }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public class BaseEventData
    {
        public EventSystem eventSystem { get; private set; }

        public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
    }

    public class PointerEventData : BaseEventData
    {
        public bool dragging { get; set; }
        public Vector2 position { get; set; }
        public int pointerId { get; set; }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }
}

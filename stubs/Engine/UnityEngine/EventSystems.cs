// Stand-in for UnityEngine.EventSystems: pointer event data and the handler interfaces the host's
// tap command and the tests deliver pointer events through; the event system's state is set by them.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public class UIBehaviour : MonoBehaviour
    {
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left,
            Right,
            Middle
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public bool dragging { get; set; }
        public int pointerId { get; set; } = -1;
        public int clickCount { get; set; } = 1;
        public InputButton button { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem currentSystem;

        /// <summary>The scene's event system; a scene that has none gets a blank one.</summary>
        public static EventSystem current
        {
            get
            {
                if (currentSystem == null)
                {
                    currentSystem = new GameObject("EventSystem").AddComponent<EventSystem>();
                }
                return currentSystem;
            }
            set { currentSystem = value; }
        }

        /// <summary>Whether a pointer rests on a UI object; the host or a test sets it.</summary>
        public bool pointerOverGameObject { get; set; }

        public bool IsPointerOverGameObject()
        {
            return pointerOverGameObject;
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return pointerOverGameObject;
        }
    }
}

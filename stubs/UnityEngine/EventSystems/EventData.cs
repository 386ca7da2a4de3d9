// Stand-in for UnityEngine.EventSystems BaseEventData, PointerEventData and RaycastResult: the data the
// pointer handlers receive and the hits a raycaster reports.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }

        internal readonly EventSystem eventSystem;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position;
        public Vector2 pressPosition;
        public Vector2 delta;
        public InputButton button;
        public GameObject pointerEnter;   // the object the pointer is over (the one raycast hit)
        public GameObject pointerPress;   // the object that took the press
        public GameObject pointerDrag;    // the object being dragged
        public bool dragging;
        public bool eligibleForClick;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public UI.GraphicRaycaster module;
        public int depth;                 // drawing order inside the canvas: higher is on top
        public int index;                 // place in the list the raycaster filled
        public Vector2 screenPosition;
    }
}

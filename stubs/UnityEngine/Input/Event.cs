// Stand-in for UnityEngine.Event (IMGUI): during OnGUI, Event.current is the frame's input event: a key that
// went down this frame (isKey, keyCode), else a mouse button that went down or up (isMouse), else nothing.
namespace UnityEngine
{
    public class Event
    {
        public static Event current { get; internal set; } = new Event();

        public bool isKey { get; internal set; }
        public bool isMouse { get; internal set; }
        public KeyCode keyCode { get; internal set; }
    }
}

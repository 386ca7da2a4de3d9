// Stand-in for UnityEngine.Event (IMGUI): the frame's input event, which OnGUI gets before Update (see EngineLoop.Step):
// a key that went down this frame (isKey, keyCode), else a mouse button that went down or up (isMouse); in the
// OnGUI that draws after LateUpdate, nothing.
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

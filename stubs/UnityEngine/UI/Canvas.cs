// Stand-in for UnityEngine.Canvas: the root of a screen-space-overlay UI (world position = screen pixels).
// A disabled canvas shows nothing, so GraphicRaycaster hits nothing under it. willRenderCanvases is raised by the
// frame loop before drawing (after LateUpdate and the frame's destroys), when the engine lays the UI out.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public delegate void WillRenderCanvases();
        public static event WillRenderCanvases willRenderCanvases;

        internal static void Render() { willRenderCanvases?.Invoke(); }
    }
}

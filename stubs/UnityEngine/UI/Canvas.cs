// Stand-in for UnityEngine.Canvas: the root of a screen-space-overlay UI (world position = screen pixels).
// A disabled canvas shows nothing, so GraphicRaycaster hits nothing under it.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour { }
}

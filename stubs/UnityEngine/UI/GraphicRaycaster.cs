// Stand-in for UnityEngine.UI.GraphicRaycaster on a screen-space-overlay Canvas: lists the raycast-target
// graphics of its canvas whose rect holds the pointer's screen position.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour
    {
        // Appends the hits, topmost first (later in the hierarchy draws on top).
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas == null) return;
            Graphic[] graphics = GetComponentsInChildren<Graphic>();
            for (int i = graphics.Length - 1; i >= 0; i--)
            {
                Graphic g = graphics[i];
                RectTransform rt = g.rectTransform;
                if (!g.raycastTarget || !g.isActiveAndEnabled || rt == null || !DrawnBy(g, canvas)) continue;
                if (!ScreenRect(rt).Contains(eventData.position)) continue;
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = g.gameObject, module = this, depth = i,
                    index = resultAppendList.Count, screenPosition = eventData.position,
                });
            }
        }

        // The graphic belongs to the nearest canvas above it and shows only if every canvas above it is enabled.
        static bool DrawnBy(Graphic g, Canvas canvas)
        {
            Canvas nearest = null;
            for (Transform t = g.transform; t != null; t = t.parent)
            {
                Canvas c = t.GetComponent<Canvas>();
                if (c == null) continue;
                if (!c.enabled) return false;
                if (nearest == null) nearest = c;
            }
            return nearest == canvas;
        }

        // A RectTransform's rect on the screen: its world position is in screen pixels on an overlay canvas.
        internal static Rect ScreenRect(RectTransform rt)
        {
            Rect r = rt.rect;
            Vector3 p = rt.position;
            Vector3 s = rt.lossyScale;
            return new Rect(p.x + r.x * s.x, p.y + r.y * s.y, r.width * s.x, r.height * s.y);
        }
    }
}

// Stand-in for UnityEngine.EventSystems.EventSystem, with the work of its StandaloneInputModule and of
// ExecuteEvents: `current`, IsPointerOverGameObject, and the pointer events that UI objects get from the
// mouse (each Update) and from the input script's drag (DragObject, called by the Input stand-in).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        static PointerEventData mouse;        // the mouse pointer, kept between frames
        const float DragThreshold = 10f;      // pixels a press moves before it becomes a drag

        // The first EventSystem that is enabled.
        public static EventSystem current
        {
            get
            {
                systems.RemoveAll(s => s == null);
                return systems.Count > 0 ? systems[0] : null;
            }
        }

        void OnEnable() { if (!systems.Contains(this)) systems.Add(this); }
        void OnDisable() { systems.Remove(this); }

        // True when the mouse is over a UI object that a raycaster hits.
        public bool IsPointerOverGameObject()
        {
            return RaycastAll(Input.mousePosition).Count > 0;
        }

        // The hits of every active raycaster at a screen point, topmost first.
        internal static List<RaycastResult> RaycastAll(Vector2 position)
        {
            var data = new PointerEventData(current) { position = position };
            var hits = new List<RaycastResult>();
            foreach (GraphicRaycaster raycaster in FindObjectsOfType<GraphicRaycaster>())
                if (raycaster.isActiveAndEnabled) raycaster.Raycast(data, hits);
            return hits.OrderByDescending(h => h.depth).ToList();
        }

        // The mouse, as the input module reads it each frame.
        void Update()
        {
            if (current != this) return;
            Vector2 pos = Input.mousePosition;
            PointerEventData data = Mouse(pos);
            List<RaycastResult> hits = RaycastAll(pos);
            GameObject over = hits.Count > 0 ? hits[0].gameObject : null;
            // Both edges in one frame: a button held now was let go of before it was pressed again.
            bool held = Input.GetMouseButton(0), up = Input.GetMouseButtonUp(0);
            if (up && held) Release(data, over);
            if (Input.GetMouseButtonDown(0)) Press(data, over);
            if (up && !held) Release(data, over);
            SetHover(data, over);
            if (Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0)) Drag(data, false);
        }

        // A new input script starts with a pointer at rest.
        internal static void ResetPointer() { mouse = null; }

        // Input script: "drag this object onto that one": press on `from`, begin drag, drag to pos,
        // drop on `to` (bubbling up to its first drop handler), end drag.
        internal static void DragObject(GameObject from, GameObject to, Vector2 pos)
        {
            if (from == null) return;
            RectTransform fromRect = from.transform as RectTransform;
            PointerEventData data = Mouse(fromRect != null ? GraphicRaycaster.ScreenRect(fromRect).center : pos);
            SetHover(data, from);
            Press(data, from);
            data.delta = pos - data.position;
            data.position = pos;
            Drag(data, true);
            SetHover(data, to);
            Release(data, to);
        }

        static PointerEventData Mouse(Vector2 pos)
        {
            if (mouse == null) mouse = new PointerEventData(current) { position = pos };
            mouse.delta = pos - mouse.position;
            mouse.position = pos;
            mouse.button = PointerEventData.InputButton.Left;
            return mouse;
        }

        static void Press(PointerEventData data, GameObject over)
        {
            data.pressPosition = data.position;
            data.eligibleForClick = true;
            data.dragging = false;
            GameObject pressed = ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(over, data, (h, d) => h.OnPointerDown(d));
            data.pointerPress = pressed ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
        }

        static void Release(PointerEventData data, GameObject over)
        {
            ExecuteEvents.Execute<IPointerUpHandler>(data.pointerPress, data, (h, d) => h.OnPointerUp(d));
            if (data.eligibleForClick && data.pointerPress != null && data.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(over))
                ExecuteEvents.Execute<IPointerClickHandler>(data.pointerPress, data, (h, d) => h.OnPointerClick(d));
            if (data.pointerDrag != null && data.dragging)
            {
                ExecuteEvents.ExecuteHierarchy<IDropHandler>(over, data, (h, d) => h.OnDrop(d));
                ExecuteEvents.Execute<IEndDragHandler>(data.pointerDrag, data, (h, d) => h.OnEndDrag(d));
            }
            data.pointerPress = null;
            data.pointerDrag = null;
            data.dragging = false;
            data.eligibleForClick = false;
        }

        // A held press that moved past the threshold (or a scripted drag) begins a drag; a begun drag
        // gets OnDrag each time the pointer moves. Beginning a drag cancels the click on another object.
        static void Drag(PointerEventData data, bool force)
        {
            if (data.pointerDrag == null) return;
            if (!data.dragging && (force || (data.position - data.pressPosition).sqrMagnitude >= DragThreshold * DragThreshold))
            {
                ExecuteEvents.Execute<IBeginDragHandler>(data.pointerDrag, data, (h, d) => h.OnBeginDrag(d));
                data.dragging = true;
                if (data.pointerPress != data.pointerDrag)
                {
                    ExecuteEvents.Execute<IPointerUpHandler>(data.pointerPress, data, (h, d) => h.OnPointerUp(d));
                    data.eligibleForClick = false;
                    data.pointerPress = null;
                }
            }
            if (data.dragging && (force || data.delta.sqrMagnitude > 0))
                ExecuteEvents.Execute<IDragHandler>(data.pointerDrag, data, (h, d) => h.OnDrag(d));
        }

        // Pointer exit for the objects the pointer left and enter for those it came over, up to the
        // parent they share.
        static void SetHover(PointerEventData data, GameObject over)
        {
            GameObject old = data.pointerEnter;
            if (old == over) return;
            Transform root = null;
            for (Transform a = old != null ? old.transform : null; a != null && root == null; a = a.parent)
                for (Transform b = over != null ? over.transform : null; b != null; b = b.parent)
                    if (a == b) { root = a; break; }
            for (Transform t = old != null ? old.transform : null; t != null && t != root; t = t.parent)
                ExecuteEvents.Execute<IPointerExitHandler>(t.gameObject, data, (h, d) => h.OnPointerExit(d));
            data.pointerEnter = over;
            for (Transform t = over != null ? over.transform : null; t != null && t != root; t = t.parent)
                ExecuteEvents.Execute<IPointerEnterHandler>(t.gameObject, data, (h, d) => h.OnPointerEnter(d));
        }
    }

    // What UnityEngine.EventSystems.ExecuteEvents does: finds the handlers on an object and calls them.
    internal static class ExecuteEvents
    {
        // Calls f on each active, enabled component of go that implements T; an exception is logged.
        internal static bool Execute<T>(GameObject go, PointerEventData data, Action<T, PointerEventData> f) where T : class
        {
            if (go == null) return false;
            bool any = false;
            foreach (Component c in go.GetComponents<Component>())
            {
                if (!(c is T handler) || (c is Behaviour b && !b.isActiveAndEnabled)) continue;
                any = true;
                try { f(handler, data); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return any;
        }

        // The object itself or its nearest parent that has an active handler for T.
        internal static GameObject GetEventHandler<T>(GameObject go) where T : class
        {
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
                foreach (Component c in t.gameObject.GetComponents<Component>())
                    if (c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)) return t.gameObject;
            return null;
        }

        internal static GameObject ExecuteHierarchy<T>(GameObject go, PointerEventData data, Action<T, PointerEventData> f) where T : class
        {
            GameObject target = GetEventHandler<T>(go);
            Execute(target, data, f);
            return target;
        }
    }
}

// Small helpers for the scene and prefab builders: what the editor's inspector and hierarchy do for a scene file
// (set a script's serialized fields, private ones included, and make child objects).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    public static class Build
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>Sets a field (public or private, declared on the type or a base type) or a settable property
        /// of a script, as the inspector does; arrays and lists are converted to the field's element type.
        /// Returns the target, so calls can be chained.</summary>
        public static T Set<T>(T target, string field, object value)
        {
            if (target == null) throw new ArgumentNullException(nameof(target), "Build.Set(" + field + ")");
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, Members | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target, Convert(value, f.FieldType)); return target; }
                PropertyInfo p = t.GetProperty(field, Members | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite) { p.SetValue(target, Convert(value, p.PropertyType)); return target; }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>Reads a field or property (public or private) of an object.</summary>
        public static object Get(object target, string field)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, Members | BindingFlags.DeclaredOnly);
                if (f != null) return f.GetValue(target);
                PropertyInfo p = t.GetProperty(field, Members | BindingFlags.DeclaredOnly);
                if (p != null && p.CanRead) return p.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>A root object of the scene with the given components.</summary>
        public static GameObject Root(string name, params Type[] comps)
        {
            return new GameObject(name, comps);
        }

        /// <summary>A child object of parent (or a root when parent is null) with the given components.</summary>
        public static GameObject Child(GameObject parent, string name, params Type[] comps)
        {
            var go = new GameObject(name, comps);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>A UI child (with a RectTransform) of parent (or a root when parent is null).</summary>
        public static GameObject UI(GameObject parent, string name, params Type[] comps)
        {
            var all = new List<Type> { typeof(RectTransform) };
            all.AddRange(comps);
            return Child(parent, name, all.ToArray());
        }

        /// <summary>Gives a UI object its rect as the scene file holds it, w by h pixels with its middle at x, y from
        /// its parent's position (a canvas, and a container left where it was made, sits at the screen's bottom-left
        /// corner, so under them x, y are screen pixels). Returns the object.</summary>
        public static GameObject Place(GameObject go, float x, float y, float w, float h)
        {
            var rect = (RectTransform)go.transform;
            rect.anchoredPosition = new Vector2(x, y);
            rect.sizeDelta = new Vector2(w, h);
            return go;
        }

        /// <summary>Places the UI objects at these paths under root (see Place).</summary>
        public static void Place(GameObject root, params (string path, float x, float y, float w, float h)[] rects)
        {
            foreach (var r in rects) Place(root.transform.Find(r.path).gameObject, r.x, r.y, r.w, r.h);
        }

        /// <summary>The scene's main camera (tagged MainCamera, with its audio source and listener) with the given
        /// components besides.</summary>
        public static GameObject MainCamera(params Type[] comps)
        {
            var all = new List<Type> { typeof(Camera), typeof(AudioSource), typeof(AudioListener) };
            all.AddRange(comps);
            GameObject camera = Root("Main Camera", all.ToArray());
            camera.tag = "MainCamera";
            return camera;
        }

        /// <summary>The orthographic camera that sees the old GUI (tagged UICamera).</summary>
        public static GameObject UICamera()
        {
            GameObject camera = Root("UICamera", typeof(Camera));
            camera.tag = "UICamera";
            camera.GetComponent<Camera>().orthographic = true;
            return camera;
        }

        /// <summary>A uGUI button (Image, Button, a text child) whose onClick calls the handler.</summary>
        public static GameObject Button(GameObject parent, string name, string label, UnityAction onClick)
        {
            GameObject go = UI(parent, name, typeof(Image), typeof(Button));
            UI(go, "Text", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>().text = label;
            if (onClick != null) go.GetComponent<Button>().onClick.AddListener(onClick);
            return go;
        }

        /// <summary>The tooltip panel (text in child 0) that ToolTipMessages register with; it lets the pointer through
        /// to what it tells of.</summary>
        public static GameObject TooltipPanel(GameObject canvas)
        {
            GameObject tooltip = UI(canvas, "Tooltip", typeof(Image), typeof(TooltipObjectScript));
            UI(tooltip, "Text", typeof(TextMeshProUGUI));
            foreach (Graphic graphic in tooltip.GetComponentsInChildren<Graphic>(true)) graphic.raycastTarget = false;
            return tooltip;
        }

        /// <summary>Lays go's children out in rows of cells, as the scene's GridLayoutGroup does.</summary>
        public static void Grid(GameObject go, Vector2 cellSize, Vector2 spacing)
        {
            var grid = go.AddComponent<GridLayoutGroup>();
            grid.cellSize = cellSize;
            grid.spacing = spacing;
        }

        /// <summary>Makes go an area that notices what enters it: a trigger box at `at` that raycasts pass through.</summary>
        public static BoxCollider TriggerArea(GameObject go, Vector3 at, Vector3 size, Vector3 center)
        {
            go.layer = LayerMask.NameToLayer("Ignore Raycast");
            go.transform.position = at;
            var box = go.GetComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = size;
            box.center = center;
            return box;
        }

        /// <summary>Makes an object inactive (as saved unticked in the scene) and returns it.</summary>
        public static GameObject Off(GameObject go) { go.SetActive(false); return go; }

        static object Convert(object value, Type to)
        {
            if (value == null || to.IsInstanceOfType(value)) return value;
            if (value is GameObject go && typeof(Component).IsAssignableFrom(to)) return go.GetComponent(to);
            if (value is Component c && to == typeof(GameObject)) return c.gameObject;
            if (value is IEnumerable items && !(value is string))
            {
                Type element = to.IsArray ? to.GetElementType()
                    : to.IsGenericType && to.GetGenericTypeDefinition() == typeof(List<>) ? to.GetGenericArguments()[0] : null;
                if (element != null)
                {
                    var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                    foreach (object item in items) list.Add(Convert(item, element));
                    if (!to.IsArray) return list;
                    Array array = Array.CreateInstance(element, list.Count);
                    list.CopyTo(array, 0);
                    return array;
                }
            }
            if (to.IsEnum) return Enum.ToObject(to, value);
            if (value is IConvertible) return System.Convert.ChangeType(value, to);
            return value;
        }
    }
}

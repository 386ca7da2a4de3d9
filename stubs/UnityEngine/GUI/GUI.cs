// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIStyleState, GUISkin, GUIContent) and
// the old GUIElement/GUITexture: nothing is drawn; the GUI keeps its colour, skin and open layout areas, and a
// button is never clicked (the input script clicks the uGUI widgets instead). GUITexture keeps its texture, colour
// and pixel inset.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyleState
    {
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();

        public GUIStyle() { }
    }

    public sealed class GUISkin : ScriptableObject { }

    public class GUIContent
    {
        public static readonly GUIContent none = new GUIContent("");

        public string text;

        public GUIContent(string text) { this.text = text; }
    }

    public class GUI
    {
        static GUISkin skinValue;

        public static Color color = Color.white;

        /// <summary>The skin in use; the built-in one when none is set.</summary>
        public static GUISkin skin
        {
            get { return skinValue != null ? skinValue : (skinValue = ScriptableObject.CreateInstance<GUISkin>()); }
            set { skinValue = value; }
        }

        public static void Box(Rect position, GUIContent content, GUIStyle style) { }

        public static void DrawTexture(Rect position, Texture image) { }
    }

    public class GUILayout
    {
        static readonly Stack<Rect> areas = new Stack<Rect>();

        public static void BeginArea(Rect screenRect) { areas.Push(screenRect); }

        public static void EndArea()
        {
            if (areas.Count == 0) { Debug.LogError("EndArea called without a matching BeginArea"); return; }
            areas.Pop();
        }

        public static void Label(string text) { }

        /// <summary>Never clicked: the immediate-mode GUI gets no pointer events here.</summary>
        public static bool Button(string text) { return false; }
    }

    public class GUIElement : Behaviour { }

    public sealed class GUITexture : GUIElement
    {
        public Texture texture;
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset;
    }
}

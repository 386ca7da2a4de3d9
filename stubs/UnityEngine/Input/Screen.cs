// Stand-in for UnityEngine.Screen, Resolution, Cursor, CursorLockMode and CursorMode: a fixed-size screen
// (1920x1080 unless SetResolution changes it) and the cursor state the game sets.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public override string ToString() => width + " x " + height;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width; Screen.height = height; fullScreen = fullscreen;
        }

        /// <summary>The modes the display offers, smallest first; the current size is always among them.</summary>
        public static Resolution[] resolutions
        {
            get
            {
                var list = new List<Resolution>();
                foreach (var (w, h) in new[] { (1280, 720), (1600, 900), (1920, 1080) })
                    list.Add(new Resolution { width = w, height = h });
                if (!list.Exists(r => r.width == width && r.height == height))
                    list.Add(new Resolution { width = width, height = height });
                list.Sort((a, b) => (a.width * a.height).CompareTo(b.width * b.height));
                return list.ToArray();
            }
        }

        /// <summary>The old form of Cursor.lockState = Locked plus hiding the cursor.</summary>
        public static bool lockCursor
        {
            get => Cursor.lockState == CursorLockMode.Locked;
            set { Cursor.lockState = value ? CursorLockMode.Locked : CursorLockMode.None; Cursor.visible = !value; }
        }
    }

    public enum CursorLockMode { None, Locked, Confined }
    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        internal static Texture2D texture;
        internal static Vector2 hotspot;

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Cursor.texture = texture; Cursor.hotspot = hotspot;
        }
    }
}

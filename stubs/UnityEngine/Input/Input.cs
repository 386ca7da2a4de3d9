// Stand-in for UnityEngine.Input: a keyboard/mouse device whose state comes from an input script (see
// LoadScript), with the engine's per-frame edges: *Down only in the frame a key went down, *Up only in the frame
// it was released. It also sends OnMouseEnter/Over/Exit to the collider under the pointer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly List<KeyCode> down = new List<KeyCode>(), up = new List<KeyCode>(), releaseNext = new List<KeyCode>();
        static readonly Dictionary<string, float> heldAxes = new Dictionary<string, float>();
        static Vector3 mouse = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        static Vector3 mouseDelta;
        static float scroll;
        static readonly StringBuilder typed = new StringBuilder();
        static List<string> script = new List<string>();
        static int next, wait;
        static bool loaded;
        static GameObject hovered;

        // ---- the engine's API ----

        public static Vector3 mousePosition => mouse;
        public static string inputString => typed.ToString();
        public static bool anyKey => held.Count > 0;
        public static bool anyKeyDown => down.Count > 0;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        /// <summary>By the engine's key names: "a", "0", "space", "escape", "left shift", "[1]", "f1", "mouse 0", ...</summary>
        public static bool GetKey(string name) => GetKey(KeyByName(name));

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        // The project's virtual buttons.
        static readonly Dictionary<string, KeyCode[]> buttons = new Dictionary<string, KeyCode[]>
        {
            ["Menu"] = new[] { KeyCode.Escape },
            ["Cancel"] = new[] { KeyCode.Escape },
            ["Submit"] = new[] { KeyCode.Return, KeyCode.KeypadEnter },
        };

        public static bool GetButtonDown(string buttonName)
        {
            if (!buttons.TryGetValue(buttonName, out KeyCode[] keys)) throw new ArgumentException("Input Button " + buttonName + " is not setup.");
            return Array.Exists(keys, GetKeyDown);
        }

        /// <summary>An axis held by the script, else the wheel, the pointer's motion or the arrow/WASD keys.</summary>
        public static float GetAxis(string axisName)
        {
            if (heldAxes.TryGetValue(axisName, out float v)) return v;
            switch (axisName)
            {
                case "Mouse ScrollWheel": return scroll;
                case "Mouse X": return mouseDelta.x * 0.1f;
                case "Mouse Y": return mouseDelta.y * 0.1f;
                case "Horizontal": return Pair(KeyCode.RightArrow, KeyCode.D) - Pair(KeyCode.LeftArrow, KeyCode.A);
                case "Vertical": return Pair(KeyCode.UpArrow, KeyCode.W) - Pair(KeyCode.DownArrow, KeyCode.S);
            }
            throw new ArgumentException("Input Axis " + axisName + " is not setup.");
        }
        static float Pair(KeyCode a, KeyCode b) => GetKey(a) || GetKey(b) ? 1f : 0f;

        // ---- key names ----

        internal static string KeyName(KeyCode k)
        {
            int v = (int)k;
            if (v > 32 && v < 127) return ((char)v).ToString();
            if (k >= KeyCode.Keypad0 && k <= KeyCode.Keypad9) return "[" + (v - (int)KeyCode.Keypad0) + "]";
            if (k >= KeyCode.F1 && k <= KeyCode.F15) return "f" + (v - (int)KeyCode.F1 + 1);
            if (k >= KeyCode.Mouse0 && k <= KeyCode.Mouse6) return "mouse " + (v - (int)KeyCode.Mouse0);
            switch (k)
            {
                case KeyCode.UpArrow: return "up";
                case KeyCode.DownArrow: return "down";
                case KeyCode.LeftArrow: return "left";
                case KeyCode.RightArrow: return "right";
                case KeyCode.LeftControl: return "left ctrl";
                case KeyCode.RightControl: return "right ctrl";
                case KeyCode.LeftCommand: return "left cmd";
                case KeyCode.RightCommand: return "right cmd";
                case KeyCode.KeypadPeriod: return "[.]";
                case KeyCode.KeypadDivide: return "[/]";
                case KeyCode.KeypadMultiply: return "[*]";
                case KeyCode.KeypadMinus: return "[-]";
                case KeyCode.KeypadPlus: return "[+]";
                case KeyCode.KeypadEnter: return "enter";
                case KeyCode.KeypadEquals: return "equals";
            }
            // CamelCase name to lower-case words: LeftShift -> "left shift".
            var sb = new StringBuilder();
            foreach (char c in k.ToString())
            {
                if (char.IsUpper(c) && sb.Length > 0) sb.Append(' ');
                sb.Append(char.ToLowerInvariant(c));
            }
            return sb.ToString();
        }

        static Dictionary<string, KeyCode> names;

        static Dictionary<string, KeyCode> Names
        {
            get
            {
                if (names != null) return names;
                names = new Dictionary<string, KeyCode>();
                foreach (KeyCode k in Enum.GetValues(typeof(KeyCode))) names.TryAdd(KeyName(k), k);
                return names;
            }
        }

        static KeyCode KeyByName(string name)
        {
            if (name != null && Names.TryGetValue(name, out KeyCode key)) return key;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        /// <summary>A script key: a KeyCode name (any case) or an engine key name.</summary>
        static bool ParseKey(string s, out KeyCode key)
        {
            if (Enum.TryParse(s, true, out key) && Enum.IsDefined(typeof(KeyCode), key) && !int.TryParse(s, out _)) return true;
            return Names.TryGetValue(s.ToLowerInvariant(), out key);
        }

        // ---- the device ----

        static void Press(KeyCode k)
        {
            if (!held.Add(k)) return;
            down.Add(k);
            // A printable key types its character, as the engine's inputString does.
            int v = (int)k;
            bool shift = held.Contains(KeyCode.LeftShift) || held.Contains(KeyCode.RightShift);
            if (v >= 32 && v < 127) typed.Append(shift ? char.ToUpperInvariant((char)v) : (char)v);
            else if (k >= KeyCode.Keypad0 && k <= KeyCode.Keypad9) typed.Append((char)('0' + v - (int)KeyCode.Keypad0));
            else if (k == KeyCode.Backspace) typed.Append('\b');
            else if (k == KeyCode.Return || k == KeyCode.KeypadEnter) typed.Append('\n');
        }

        static void Release(KeyCode k)
        {
            if (held.Remove(k)) up.Add(k);
        }

        static void MoveMouse(Vector3 to)
        {
            mouseDelta = mouseDelta + (to - mouse);
            mouse = to;
        }

        // ---- the script ----

        /// <summary>True once a script was loaded and every step (and its last wait) has run.</summary>
        public static bool ScriptFinished => loaded && next >= script.Count && wait == 0;

        /// <summary>
        /// Loads an input script (and releases everything held), one step a line (blank lines and lines starting with # are skipped):
        ///   mouse X Y          move the pointer to screen pixel X,Y (origin bottom-left)
        ///   down KEY / up KEY  hold / release a key (a KeyCode name such as A, Space, LeftShift, or Mouse0..Mouse2)
        ///   press KEY          down now, up on the next frame
        ///   scroll V           Mouse ScrollWheel axis is V for this frame
        ///   axis NAME V        hold axis NAME at V until changed
        ///   type TEXT          inputString is TEXT (the rest of the line) this frame
        ///   click PATH         move the pointer to the middle of the UI object GameObject.Find(PATH) finds (rest of
        ///                      the line) and press the left button there (up on the next frame): the EventSystem's
        ///                      raycast decides what it clicks
        ///   drag FROM TO       drag one UI object onto another ("quote" paths with spaces, or separate them with |)
        ///   wait [N]           end this frame's steps; go on N frames later (default 1)
        /// </summary>
        public static void LoadScript(IEnumerable<string> lines)
        {
            script = new List<string>();
            foreach (string l in lines)
            {
                string t = l?.Trim();
                if (!string.IsNullOrEmpty(t) && !t.StartsWith("#")) script.Add(t);
            }
            next = 0; wait = 0; loaded = true;
            // A new script starts from a device at rest.
            held.Clear(); down.Clear(); up.Clear(); releaseNext.Clear(); heldAxes.Clear(); typed.Clear();
            hovered = null; scroll = 0; mouseDelta = new Vector3(0, 0, 0);
            mouse = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            UnityEngine.EventSystems.EventSystem.ResetPointer();
        }

        /// <summary>Called by the loop at the start of every frame: clears last frame's edges, runs the script
        /// steps up to the next wait, then sends the pointer's OnMouse messages.</summary>
        internal static void NextFrame()
        {
            down.Clear(); up.Clear(); typed.Clear();
            scroll = 0; mouseDelta = new Vector3(0, 0, 0);
            foreach (KeyCode k in releaseNext) Release(k);
            releaseNext.Clear();

            if (wait > 0) wait--;
            while (wait == 0 && next < script.Count)
            {
                string line = script[next++];
                try { Step(line); }
                catch (Exception e) { Debug.LogWarning("Input script: bad step '" + line + "': " + e.Message); }
            }

            Event.current = MakeEvent();
            Hover();
        }

        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        static void Step(string line)
        {
            int sp = line.IndexOf(' ');
            string cmd = (sp < 0 ? line : line.Substring(0, sp)).ToLowerInvariant();
            string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            string[] a = rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            KeyCode key;
            switch (cmd)
            {
                case "mouse": MoveMouse(new Vector3(F(a[0]), F(a[1]), 0)); break;
                case "down": if (Key(rest, out key)) Press(key); break;
                case "up": if (Key(rest, out key)) Release(key); break;
                case "press": if (Key(rest, out key)) { Press(key); releaseNext.Add(key); } break;
                case "scroll": scroll = F(rest); break;
                case "axis":
                    int ls = rest.LastIndexOf(' ');
                    heldAxes[rest.Substring(0, ls).Trim()] = F(rest.Substring(ls + 1));
                    break;
                case "type": typed.Append(rest); break;
                case "click":
                    GameObject go = FindPath(Unquote(rest));
                    if (go != null) { Vector2 pos = ScreenPos(go); MoveMouse(new Vector3(pos.x, pos.y, 0)); Press(KeyCode.Mouse0); releaseNext.Add(KeyCode.Mouse0); }
                    break;
                case "drag":
                    string[] paths = SplitPaths(rest);
                    GameObject from = FindPath(paths[0]), to = FindPath(paths[1]);
                    if (from != null && to != null) { Vector2 p = ScreenPos(to); MoveMouse(new Vector3(p.x, p.y, 0)); EventSystem.DragObject(from, to, p); }
                    break;
                case "wait": wait = a.Length > 0 ? Math.Max(1, int.Parse(a[0], CultureInfo.InvariantCulture)) : 1; break;
                default: Debug.LogWarning("Input script: unknown step '" + line + "'"); break;
            }
        }

        static bool Key(string s, out KeyCode key)
        {
            if (ParseKey(s, out key)) return true;
            Debug.LogWarning("Input script: unknown key '" + s + "'");
            return false;
        }

        static string Unquote(string s) => s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;

        static string[] SplitPaths(string s)
        {
            if (s.Contains('|')) { string[] p = s.Split('|'); return new[] { p[0].Trim(), p[1].Trim() }; }
            if (s.StartsWith("\""))
            {
                int e = s.IndexOf('"', 1);
                return new[] { s.Substring(1, e - 1), Unquote(s.Substring(e + 1).Trim()) };
            }
            int sp = s.IndexOf(' ');
            return new[] { s.Substring(0, sp), Unquote(s.Substring(sp + 1).Trim()) };
        }

        static GameObject FindPath(string path)
        {
            GameObject go = GameObject.Find(path);
            if (go == null) Debug.LogWarning("Input script: no active object at '" + path + "'");
            return go;
        }

        /// <summary>Where a UI object is on the screen: its RectTransform's middle, else its Transform position.</summary>
        static Vector2 ScreenPos(GameObject go)
        {
            if (go.transform is RectTransform rt) return UI.GraphicRaycaster.ScreenRect(rt).center;
            Vector3 p = go.transform.position;
            return new Vector2(p.x, p.y);
        }

        static Event MakeEvent()
        {
            foreach (KeyCode k in down)
                if (k < KeyCode.Mouse0) return new Event { isKey = true, keyCode = k };
            // Only mouse buttons are left in down.
            return new Event { isMouse = down.Count > 0 || up.Exists(k => k >= KeyCode.Mouse0) };
        }

        /// <summary>OnMouseEnter/OnMouseOver/OnMouseExit for the collider under the pointer, seen from Camera.main.</summary>
        static void Hover()
        {
            Camera cam = Camera.main;
            GameObject now = null;
            if (cam != null && Physics.Raycast(cam.ScreenPointToRay(mouse), out RaycastHit hit, cam.farClipPlane, cam.cullingMask & Physics.DefaultRaycastLayers))
                now = hit.collider.gameObject;
            if (hovered != null && (object)hovered != now) hovered.SendMessage("OnMouseExit", null, SendMessageOptions.DontRequireReceiver);
            if (now != null && (object)hovered != now) now.SendMessage("OnMouseEnter", null, SendMessageOptions.DontRequireReceiver);
            hovered = now;
            if (now != null) now.SendMessage("OnMouseOver", null, SendMessageOptions.DontRequireReceiver);
        }
    }
}

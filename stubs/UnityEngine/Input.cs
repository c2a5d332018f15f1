// Stands in for Unity's UnityEngine.Input: key, mouse and typed-text state for the current frame, fed by the Player through PlayerLoopHost.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        private static readonly List<KeyValuePair<KeyCode, bool>> s_PendingKeys = new List<KeyValuePair<KeyCode, bool>>();
        private static Vector3 s_MousePosition;
        private static Vector3 s_FrameStartMouse;
        private static Vector3 s_PrevFrameMouse;
        private static float s_PendingScroll;
        private static float s_Scroll;
        private static string s_PendingString = string.Empty;
        private static string s_InputString = string.Empty;

        /// <summary>A key or mouse button goes down or up; seen from the next frame on.</summary>
        internal static void QueueKey(KeyCode key, bool down)
        {
            s_PendingKeys.Add(new KeyValuePair<KeyCode, bool>(key, down));
        }

        internal static void SetMousePosition(Vector3 position)
        {
            s_MousePosition = position;
        }

        internal static void QueueScroll(float lines)
        {
            s_PendingScroll += lines;
        }

        internal static void QueueText(string text)
        {
            s_PendingString += text;
        }

        /// <summary>The frame loop starts a frame: the queued presses, releases, scrolling and text become this frame's.</summary>
        internal static void BeginFrame()
        {
            foreach (KeyValuePair<KeyCode, bool> change in s_PendingKeys)
            {
                if (change.Value && s_Held.Add(change.Key))
                {
                    s_Down.Add(change.Key);
                }
                else if (!change.Value && s_Held.Remove(change.Key))
                {
                    s_Up.Add(change.Key);
                }
            }
            s_PendingKeys.Clear();
            s_Scroll = s_PendingScroll;
            s_PendingScroll = 0f;
            s_InputString = s_PendingString;
            s_PendingString = string.Empty;
            s_PrevFrameMouse = s_FrameStartMouse;
            s_FrameStartMouse = s_MousePosition;
        }

        /// <summary>This frame's GUI events, each handed to OnGUI as Event.current: a KeyDown a key pressed and a character typed, then Layout and Repaint.</summary>
        internal static List<Event> GuiEvents()
        {
            EventModifiers modifiers = (GetKey(KeyCode.LeftShift) || GetKey(KeyCode.RightShift) ? EventModifiers.Shift : EventModifiers.None)
                | (GetKey(KeyCode.LeftControl) || GetKey(KeyCode.RightControl) ? EventModifiers.Control : EventModifiers.None)
                | (GetKey(KeyCode.LeftAlt) || GetKey(KeyCode.RightAlt) ? EventModifiers.Alt : EventModifiers.None);
            List<Event> events = new List<Event>();
            foreach (KeyCode key in s_Down)
            {
                if (key < KeyCode.Mouse0)
                {
                    events.Add(new Event { type = EventType.KeyDown, keyCode = key, modifiers = modifiers });
                }
            }
            foreach (char c in s_InputString)
            {
                events.Add(new Event { type = EventType.KeyDown, character = c, modifiers = modifiers });
            }
            events.Add(new Event { type = EventType.Layout, modifiers = modifiers });
            events.Add(new Event { type = EventType.Repaint, modifiers = modifiers });
            return events;
        }

        internal static void EndFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            s_Scroll = 0f;
            s_InputString = string.Empty;
        }

        public static bool GetKey(KeyCode key)
        {
            return s_Held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_Down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return s_Up.Contains(key);
        }

        /// <summary>A key by Unity's name ("a", "1", "left shift", "up", "[1]", "mouse 0", ...).</summary>
        public static bool GetKey(string name)
        {
            return GetKey(KeyFromName(name));
        }

        private static KeyCode KeyFromName(string name)
        {
            string n = (name ?? string.Empty).Trim().ToLowerInvariant();
            if (n.Length == 1 && char.IsDigit(n[0]))
            {
                n = "alpha" + n;
            }
            else if (n.StartsWith("[") && n.EndsWith("]"))
            {
                n = "keypad" + n.Trim('[', ']');
            }
            else if (n == "up" || n == "down" || n == "left" || n == "right")
            {
                n += "arrow";
            }
            n = n.Replace("ctrl", "control").Replace("cmd", "command").Replace(" ", string.Empty);
            foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
            {
                if (key.ToString().ToLowerInvariant() == n)
                {
                    return key;
                }
            }
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return GetKeyUp(KeyCode.Mouse0 + button);
        }

        public static bool anyKey
        {
            get { return s_Held.Count > 0; }
        }

        public static bool anyKeyDown
        {
            get { return s_Down.Count > 0; }
        }

        public static Vector3 mousePosition
        {
            get { return s_MousePosition; }
        }

        public static Vector2 mouseScrollDelta
        {
            get { return new Vector2(0f, s_Scroll); }
        }

        public static bool mousePresent
        {
            get { return true; }
        }

        public static string inputString
        {
            get { return s_InputString; }
        }

        /// <summary>The axes of Unity's default input settings: the mouse's movement and wheel, the arrow and WASD keys.</summary>
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse X":
                    return (s_FrameStartMouse.x - s_PrevFrameMouse.x) * 0.1f;
                case "Mouse Y":
                    return (s_FrameStartMouse.y - s_PrevFrameMouse.y) * 0.1f;
                case "Mouse ScrollWheel":
                    return s_Scroll * 0.1f;
                case "Horizontal":
                    // Horizontal and Vertical jump straight to -1, 0 or 1 from the held keys,
                    // unlike Unity's default axes, which ease toward those values over several
                    // frames through their gravity and sensitivity settings.
                    return KeyAxis(KeyCode.RightArrow, KeyCode.D) - KeyAxis(KeyCode.LeftArrow, KeyCode.A);
                case "Vertical":
                    return KeyAxis(KeyCode.UpArrow, KeyCode.W) - KeyAxis(KeyCode.DownArrow, KeyCode.S);
                default:
                    throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            }
        }

        public static float GetAxisRaw(string axisName)
        {
            float value = GetAxis(axisName);
            return axisName.StartsWith("Mouse") ? value : Math.Sign(value);
        }

        private static float KeyAxis(KeyCode a, KeyCode b)
        {
            return GetKey(a) || GetKey(b) ? 1f : 0f;
        }

        public static void ResetInputAxes()
        {
            s_Held.Clear();
            s_Down.Clear();
            s_Up.Clear();
        }

        public static string[] GetJoystickNames()
        {
            // Always empty here, whereas Unity lists the names of the connected joysticks.
            return new string[0];
        }

        public static bool touchSupported
        {
            get { return false; }
        }

        public static bool multiTouchEnabled { get; set; } = true;

        public static int touchCount
        {
            get { return 0; }
        }

        public static Touch[] touches
        {
            get { return new Touch[0]; }
        }

        public static Touch GetTouch(int index)
        {
            throw new ArgumentException("Index out of bounds.");
        }

        public static IMECompositionMode imeCompositionMode { get; set; }

        public static string compositionString
        {
            // Always empty here, and imeCompositionMode changes nothing, whereas Unity returns the
            // text the input method editor is composing.
            get { return string.Empty; }
        }

        public static Vector2 compositionCursorPos { get; set; }
    }
}

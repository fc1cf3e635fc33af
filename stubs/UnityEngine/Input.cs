// Stand-in for Unity's Input (mouse, touches, keys, scroll axis); the start program feeds it through the stand-in-only setters.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        static readonly List<Touch> s_Touches = new List<Touch>();
        static float s_Scroll;
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Fixed here: a mouse is always present and touch is never supported, while Unity reports
        /// the actual device.
        /// </summary>
        public static bool mousePresent => true;
        public static bool touchSupported => false;
        public static bool multiTouchEnabled { get; set; }
        public static int touchCount => s_Touches.Count;
        public static Touch GetTouch(int index) => s_Touches[index];
        public static Touch[] touches => s_Touches.ToArray();
        public static bool anyKey => s_Held.Count > 0;
        public static bool anyKeyDown => s_Down.Count > 0;
        public static bool GetKey(KeyCode k) => s_Held.Contains(k);
        public static bool GetKeyDown(KeyCode k) => s_Down.Contains(k);
        public static bool GetKeyUp(KeyCode k) => s_Up.Contains(k);
        public static bool GetMouseButton(int b) => GetKey(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonDown(int b) => GetKeyDown(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonUp(int b) => GetKeyUp(KeyCode.Mouse0 + b);
        /// <summary>
        /// Any axis but the scroll wheel gives 0 here; Unity gives values for axes defined in the
        /// Input Manager and throws an ArgumentException for names it lacks.
        /// </summary>
        public static float GetAxis(string name) => name == "Mouse ScrollWheel" ? s_Scroll : 0f;
        public static float GetAxisRaw(string name) => GetAxis(name);

        // stand-in only: what the next frame sees; Down/Up last exactly one frame
        public static void SetMousePosition(float x, float y) => mousePosition = new Vector3(x, y, 0f);
        public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);
        public static void SetKey(KeyCode k, bool down)
        {
            if (down && s_Held.Add(k)) s_Down.Add(k);
            if (!down && s_Held.Remove(k)) s_Up.Add(k);
        }
        // press and release within one frame: GetKeyDown and GetKeyUp both answer true for that frame
        public static void PressKey(KeyCode k) { s_Down.Add(k); s_Up.Add(k); }
        public static void SetScroll(float delta) => s_Scroll = delta;
        public static void SetTouches(params Touch[] touches) { s_Touches.Clear(); s_Touches.AddRange(touches); }
        internal static void EndFrame() { s_Down.Clear(); s_Up.Clear(); s_Scroll = 0f; s_Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled); }
        internal static void ResetAll() { s_Held.Clear(); EndFrame(); s_Touches.Clear(); mousePosition = Vector3.zero; }
    }
}

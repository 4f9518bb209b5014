// Stands in for Unity's UnityEngine.Input, Touch and KeyCode: state fed by EngineHost.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Tab = 9,
        Space = 32,
        Alpha1 = 49,
        E = 101,
        F = 102,
        M = 109,
        N = 110,
        Q = 113,
        R = 114,
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        // Held keys and buttons, and those pressed / released since the last frame began.
        static readonly HashSet<int> s_Held = new HashSet<int>();
        static readonly HashSet<int> s_PendingDown = new HashSet<int>();
        static readonly HashSet<int> s_PendingUp = new HashSet<int>();
        static HashSet<int> s_Down = new HashSet<int>();
        static HashSet<int> s_Up = new HashSet<int>();

        // Mouse buttons share the sets with keys, below every key code.
        const int Mouse = -10;

        public static Vector3 mousePosition { get; internal set; }

        public static Vector3 acceleration { get; internal set; }

        public static Touch[] touches { get; internal set; } = new Touch[0];

        public static int touchCount
        {
            get { return touches.Length; }
        }

        public static bool GetMouseButton(int button) { return s_Held.Contains(Mouse + button); }

        public static bool GetMouseButtonDown(int button) { return s_Down.Contains(Mouse + button); }

        public static bool GetMouseButtonUp(int button) { return s_Up.Contains(Mouse + button); }

        public static bool GetKey(KeyCode key) { return s_Held.Contains((int)key); }

        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains((int)key); }

        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains((int)key); }

        internal static void Press(int code, bool down)
        {
            if (down)
            {
                s_Held.Add(code);
                s_PendingDown.Add(code);
            }
            else
            {
                s_Held.Remove(code);
                s_PendingUp.Add(code);
            }
        }

        internal static void PressMouse(int button, bool down)
        {
            Press(Mouse + button, down);
        }

        internal static void NextFrame()
        {
            s_Down = new HashSet<int>(s_PendingDown);
            s_Up = new HashSet<int>(s_PendingUp);
            s_PendingDown.Clear();
            s_PendingUp.Clear();
        }

        internal static void Reset()
        {
            s_Held.Clear();
            s_PendingDown.Clear();
            s_PendingUp.Clear();
            s_Down.Clear();
            s_Up.Clear();
            mousePosition = Vector3.zero;
            acceleration = Vector3.zero;
            touches = new Touch[0];
        }
    }
}

// Stand-in for Unity's engine part: Input and KeyCode (state for one frame, set by the host).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
    }

    public static class Input
    {
        internal static readonly HashSet<string> buttons = new HashSet<string>();
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static bool held, wasHeld, down, up;
        static Vector3 position;

        public static bool GetButtonDown(string name) => buttons.Contains(name);
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static Vector3 mousePosition => position;

        internal static void SetMouse(bool isHeld, Vector3 pos) { held = isHeld; position = pos; }

        // At the start of a frame: the mouse edges from the held state of the last frame.
        internal static void BeginFrame()
        {
            down = held && !wasHeld;
            up = !held && wasHeld;
            wasHeld = held;
        }

        internal static void EndFrame()
        {
            buttons.Clear();
            keys.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            held = wasHeld = down = up = false;
            position = Vector3.zero;
        }
    }
}

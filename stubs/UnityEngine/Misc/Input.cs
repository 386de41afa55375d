// Stand-in for UnityEngine.Input: no device; the host presses keys and moves the pointer. A key pressed with
// SetKeyDown reads as down until the end of the frame, when the engine's frame loop calls NextFrame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get; set; }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }

        public static void SetKeyDown(KeyCode key) { s_Down.Add(key); }
        public static void NextFrame() { s_Down.Clear(); }
    }
}

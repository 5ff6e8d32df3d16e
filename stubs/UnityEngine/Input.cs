// Stand-in for Unity, not Unity: keys and axes, set by the host's controls (Host) and read
// by the project. It stands in for four pads.
using System.Collections.Generic;

namespace UnityEngine {

    /// <summary>
    /// Unity's numbers: each joystick has 20 buttons, from Joystick1Button0 on.
    /// </summary>
    public enum KeyCode {
        LeftShift = 304,
        Joystick1Button0 = 350
    }

    public static class Input {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> pressedThisFrame = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKey(KeyCode key) {
            return held.Contains(key);
        }

        /// <summary>
        /// True only in the frame the key went down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) {
            return pressedThisFrame.Contains(key);
        }

        public static float GetAxis(string axisName) {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static string[] GetJoystickNames() {
            return new[] { "Stand-in pad 1", "Stand-in pad 2", "Stand-in pad 3", "Stand-in pad 4" };
        }
    }
}

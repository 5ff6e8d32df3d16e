using UnityEngine;

namespace com.draritec.lib {

    /// <summary>
    /// Game pads 0-3, which are Unity's joysticks 1-4.
    /// </summary>
    public static class Pads {

        /// <summary>
        /// The standard pad's button numbers.
        /// </summary>
        public enum Buttons {
            A = 0,
            B = 1,
            Start = 7
        }

        public static void Init() {
            var names = Input.GetJoystickNames();
            for (int i = 0; i < names.Length; i++) {
                DevPanel.Log("Pads: pad " + i + " is " + names[i]);
            }
        }

        /// <summary>
        /// Unity numbers 20 buttons per joystick, from Joystick1Button0 on.
        /// </summary>
        public static bool ButtonDown(int pad, Buttons button) {
            return Input.GetKeyDown(KeyCode.Joystick1Button0 + pad * 20 + (int)button);
        }

        public static Vector2 LeftStick(int pad) {
            return new Vector2(Input.GetAxis("Joy" + (pad + 1) + "X"), Input.GetAxis("Joy" + (pad + 1) + "Y"));
        }

    }       // class

}       // namespace

using UnityEngine;

namespace com.draritec.lib {

    /// <summary>
    /// Developer log; every line is written to the Unity log.
    /// </summary>
    public static class DevPanel {

        public static void Log(string message) {
            Debug.Log(message);
        }

    }       // class

}       // namespace

// Part of the stand-in for Unity, not Unity, and a class of the stand-in's own: the host's
// controls, which do the engine's part for the examples and tests. They run frames, press keys,
// set axes, and set the folders and editor mode.
using UnityEngine.SceneManagement;

namespace UnityEngine {

    public static class Host {

        /// <summary>
        /// Advances Time, finishes a pending scene load, calls Start once on behaviours new to the
        /// frame, then FixedUpdate, Update and LateUpdate, on enabled behaviours of active objects.
        /// </summary>
        public static void RunFrame(float deltaTime) {
            Time.Advance(deltaTime);
            SceneManager.FinishLoad();
            var behaviours = Resources.FindObjectsOfTypeAll<MonoBehaviour>();
            foreach (var behaviour in behaviours) {
                if (!behaviour.started && Runs(behaviour)) {
                    behaviour.started = true;
                    behaviour.SendMessage("Start");
                }
            }
            foreach (var message in new[] { "FixedUpdate", "Update", "LateUpdate" }) {
                foreach (var behaviour in behaviours) {
                    if (behaviour.started && Runs(behaviour)) { behaviour.SendMessage(message); }
                }
            }
            Input.pressedThisFrame.Clear();
        }

        private static bool Runs(MonoBehaviour behaviour) {
            return behaviour && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// The key is held until released; GetKeyDown sees it in the next frame only.
        /// </summary>
        public static void Press(KeyCode key) {
            if (Input.held.Add(key)) { Input.pressedThisFrame.Add(key); }
        }

        public static void Release(KeyCode key) {
            Input.held.Remove(key);
        }

        public static void SetAxis(string axisName, float value) {
            Input.axes[axisName] = value;
        }

        /// <summary>
        /// PlayerPrefs are read again from the new persistent folder, as after a restart.
        /// </summary>
        public static void SetFolders(string persistentDataPath, string streamingAssetsPath) {
            Application.persistentDataPath = persistentDataPath;
            Application.streamingAssetsPath = streamingAssetsPath;
            PlayerPrefs.Unload();
        }

        public static void SetEditor(bool isEditor) {
            Application.isEditor = isEditor;
        }
    }
}

// Stand-in for Unity, not Unity: scene loads. There are no scene files: loading a scene
// destroys every root object not kept by DontDestroyOnLoad and makes that scene active.
using System;

namespace UnityEngine {

    public class AsyncOperation {
    }
}

namespace UnityEngine.SceneManagement {

    public struct Scene {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode {
        Single
    }

    public static class SceneManager {
        private static Scene active;
        private static string pending;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() {
            return active;
        }

        /// <summary>
        /// The load happens at the start of the next frame.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) {
            pending = sceneName;
            return new AsyncOperation();
        }

        internal static void FinishLoad() {
            if (pending == null) { return; }
            foreach (var gameObject in GameObject.all.ToArray()) {
                if (gameObject && gameObject.transform.parent == null && !gameObject.keptOnLoad) {
                    Object.DestroyImmediate(gameObject);
                }
            }
            active = new Scene { name = pending };
            pending = null;
            if (sceneLoaded != null) { sceneLoaded(active, LoadSceneMode.Single); }
        }
    }
}

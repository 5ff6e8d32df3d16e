using UnityEngine;
using UnityEngine.SceneManagement;

namespace com.draritec.lib.runtime {

    /// <summary>
    /// Lives on the "EventsRuntime" object and turns Unity's frame and scene-load calls into
    /// Events.
    /// </summary>
    public class EventsComponent : MonoBehaviour {

        /// <summary>
        /// Removing the hook before adding it keeps one hook however often Init runs, so each
        /// scene load sends EVENT_SCENE_CHANGED once.
        /// </summary>
        public void Init() {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        public void ForceResizeEvent() {
            Events.Send(Events.EVENT_RESIZE_FIRST);
            Events.Send(Events.EVENT_RESIZE);
            Events.Send(Events.EVENT_RESIZE_LATE);
        }

        private static void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
            Events.Send(Events.EVENT_SCENE_CHANGED);
        }

        void Update() {
            Events.Send(Events.EVENT_UPDATE);
        }

        void FixedUpdate() {
            Events.Send(Events.EVENT_FIXED_UPDATE);
        }

        void LateUpdate() {
            Events.Send(Events.EVENT_LATE_UPDATE);
        }

    }       // class

}       // namespace

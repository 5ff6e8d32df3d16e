/*
 * Sets render queues on the attached Renderer's per-renderer material instances, once at Start and
 * again every LateUpdate when onUpdate is on. The main material gets queue, or one above
 * inFrontOfObject's queue, or one below behindObject's queue; behindObject wins when both are set.
 * Each entry of queues then goes to the material at the same index.
 */
using UnityEngine;

namespace com.draritec.lib.components {
    [RequireComponent(typeof(Renderer))]
    public class SetRenderQueue : MonoBehaviour
    {
        /// <summary>
        /// Reference to a materials default render queue.
        /// </summary>
        public int queue = 1;

        /// <summary>
        /// Reference to the renderer's other materials' default render queues.
        /// </summary>
        public int[] queues;
        public GameObject inFrontOfObject;
        public GameObject behindObject;

        /// <summary>
        /// On Update or on Start.
        /// </summary>
        public bool onUpdate;
        
        /// <summary>
        /// Cached renderer reference.
        /// </summary>
        private Renderer rendererComponent;
        
        protected void Start() {
            rendererComponent = GetComponent<Renderer>();
            SetQueue();
        }
        
        protected void LateUpdate() {
            if (!onUpdate) {
                return;
            }
            
            SetQueue();
        }
        
        private void SetQueue() {
            // When queues is unassigned, nothing is set, not even the main queue; an empty array
            // still lets the main queue through.
            if (rendererComponent == null || rendererComponent.material == null || queues == null) {
                return;
            }

            int newQueue = queue;
            if (inFrontOfObject != null) {
                // Example: a target queue of 3000 gives 3001 here.
                newQueue = inFrontOfObject.GetComponent<Renderer>().material.renderQueue + 1;
            }

            if (behindObject != null) {
                newQueue = behindObject.GetComponent<Renderer>().material.renderQueue - 1;
            }

            if (newQueue != rendererComponent.material.renderQueue) {
                rendererComponent.material.renderQueue = newQueue;
            }

            for (int i = 0; i < queues.Length && i < rendererComponent.materials.Length; i++) {
                if (rendererComponent.materials[i] == null) { continue; }
                rendererComponent.materials[i].renderQueue = queues[i];
            }
        }
    }
}

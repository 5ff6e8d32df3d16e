using UnityEngine;

namespace com.draritec.lib.components {
    /// <summary>
    /// Changes sharedMaterial, which affects every renderer that uses the same material.
    /// </summary>
    [RequireComponent(typeof(Renderer))]
    public class SetSharedRenderQueue : MonoBehaviour
    {
        /// <summary>
        /// Reference to a materials default render queue.
        /// </summary>
        public int queue = 1;

        /// <summary>
        /// Reference to the renderer's other materials' default render queues.
        /// </summary>
        public int[] queues;

        protected void Start() {
            // Only runs at Start, so later changes to the fields have no effect.
            if (!GetComponent<Renderer>() || !GetComponent<Renderer>().sharedMaterial || queues == null) {
                return;
            }

            GetComponent<Renderer>().sharedMaterial.renderQueue = queue;

            // queues[0] overwrites the value just set from queue when both exist.
            for (int i = 0; i < queues.Length && i < GetComponent<Renderer>().sharedMaterials.Length; i++) {
                if (GetComponent<Renderer>().sharedMaterials[i] == null) { continue; }
                GetComponent<Renderer>().sharedMaterials[i].renderQueue = queues[i];
            }
        }
    }
}

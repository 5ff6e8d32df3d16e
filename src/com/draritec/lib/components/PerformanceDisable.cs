/*
 * Keeps its GameObject active only while Performance.quality is at or below a threshold, and
 * re-checks on each PerformanceChanged event.
 */
using UnityEngine;

namespace com.draritec.lib.components {
    public class PerformanceDisable : MonoBehaviour {

        public int disableOnQualityLevel = 1;
        
        void Start () {
            Events.Listen("PerformanceChanged", OnPerformanceChange, /* autoCleanup: */ false);
            OnPerformanceChange();
        }
        
        void OnDestroy() {
            Events.Forget("PerformanceChanged", OnPerformanceChange);
        }

        void OnPerformanceChange() {
            // Example: with a threshold of 1, quality 2 deactivates the object, while quality 0 or
            // 1 keeps it active.
            gameObject.SetActive(Performance.quality <= disableOnQualityLevel);
        }
    }
}

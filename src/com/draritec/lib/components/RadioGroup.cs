/*
 * Component holding a group name string, marked to run in edit mode as well.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.draritec.lib.components {
    [ExecuteInEditMode]
    public class RadioGroup : MonoBehaviour {
        public string group = string.Empty;

        void OnEnable() {

        }
    }
}

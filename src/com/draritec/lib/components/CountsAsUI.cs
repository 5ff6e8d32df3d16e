/*
 * Component carrying one public flag, activated, which defaults to true.
 */
using UnityEngine;

namespace com.draritec.lib.components {
    public class CountsAsUI : MonoBehaviour {
        public bool activated = true;
    }
}

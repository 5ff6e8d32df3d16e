/*
 * Component that saves a text string, hidden from the default Inspector.
 */
using UnityEngine;

namespace com.draritec.lib.components {
    public class Comment : MonoBehaviour {
        [HideInInspector][SerializeField] public string comment = string.Empty;
    }
}

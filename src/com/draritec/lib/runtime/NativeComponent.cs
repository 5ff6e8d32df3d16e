using UnityEngine;

namespace com.draritec.lib.runtime {

    /// <summary>
    /// Receiver of the device's answers for Native; its object is kept across scene loads.
    /// </summary>
    public class NativeComponent : MonoBehaviour {

        public System.Action onAuthCompleteCallback;

    }       // class

}       // namespace

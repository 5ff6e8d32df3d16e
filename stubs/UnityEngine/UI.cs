// Stand-in for Unity, not Unity: the UI components the project uses. Nothing is drawn.
namespace UnityEngine.EventSystems {

    public class UIBehaviour : MonoBehaviour {
    }
}

namespace UnityEngine.UI {

    public class Graphic : EventSystems.UIBehaviour {
        public RectTransform rectTransform { get { return (RectTransform)transform; } }

        public Material material { get; set; }
    }

    public class Image : Graphic {
    }

    public class RawImage : Graphic {
        public Texture texture { get; set; }
    }
}

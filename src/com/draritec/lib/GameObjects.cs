using UnityEngine;

namespace com.draritec.lib {

    /// <summary>
    /// Finds objects by name; with includeInactive false, inactive objects are skipped.
    /// </summary>
    public static class GameObjects {

        /// <summary>
        /// Any object of that name in any scene, or null.
        /// </summary>
        public static GameObject FindAnywhere(string name, bool includeInactive) {
            foreach (var item in Resources.FindObjectsOfTypeAll<GameObject>()) {
                if (item.name == name && (includeInactive || item.activeInHierarchy)) {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// A descendant of parent of that name at any depth, or null.
        /// </summary>
        public static GameObject FindNested(GameObject parent, string name, bool includeInactive) {
            for (int i = 0; i < parent.transform.childCount; i++) {
                var child = parent.transform.GetChild(i).gameObject;
                if (!includeInactive && !child.activeInHierarchy) { continue; }
                if (child.name == name) { return child; }
                var result = FindNested(child, name, includeInactive);
                if (result != null) { return result; }
            }
            return null;
        }

    }       // class

}       // namespace

// Stand-in for Unity, not Unity: objects, components and the transform tree, as far as the
// project uses them. Destroy acts at once, and every object's transform is a RectTransform.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

    public class Object {
        internal bool destroyed;

        public string name { get; set; }

        /// <summary>
        /// A destroyed object compares equal to null and is false, as in Unity.
        /// </summary>
        public static implicit operator bool(Object obj) {
            return !ReferenceEquals(obj, null) && !obj.destroyed;
        }

        public static bool operator ==(Object a, Object b) {
            if (!a || !b) { return !a && !b; }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) {
            return !(a == b);
        }

        public override bool Equals(object other) {
            return this == other as Object;
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        public static void Destroy(Object obj) {
            DestroyImmediate(obj);
        }

        public static void DestroyImmediate(Object obj) {
            if (!obj) { return; }
            obj.destroyed = true;
            obj.OnDestroyed();
        }

        internal virtual void OnDestroyed() {
        }

        /// <summary>
        /// This stub only sets the flag, on child objects too; Unity applies it to root objects
        /// only.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) {
            var gameObject = target as GameObject;
            if (target is Component) { gameObject = ((Component)target).gameObject; }
            gameObject.keptOnLoad = true;
        }
    }

    public class GameObject : Object {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool keptOnLoad;
        private bool active = true;

        public GameObject(string name) {
            this.name = name;
            transform = new RectTransform();
            transform.gameObject = this;
            components.Add(transform);
            all.Add(this);
        }

        public Transform transform { get; private set; }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// This stub only sets the flag; Unity also calls OnEnable or OnDisable on the object's
        /// behaviours.
        /// </summary>
        public void SetActive(bool value) {
            active = value;
        }

        /// <summary>
        /// This stub calls neither Awake nor OnEnable; Unity calls them as the component is added.
        /// </summary>
        public T AddComponent<T>() where T : Component, new() {
            var component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() {
            foreach (var component in components) {
                if (component is T found) { return found; }
            }
            return default(T);
        }

        /// <summary>
        /// This object's and its descendants' components, skipping inactive objects.
        /// </summary>
        public T[] GetComponentsInChildren<T>() {
            var found = new List<T>();
            CollectInChildren(found);
            return found.ToArray();
        }

        private void CollectInChildren<T>(List<T> found) {
            if (!activeInHierarchy) { return; }
            foreach (var component in components) {
                if (component is T match) { found.Add(match); }
            }
            foreach (var child in transform.children) {
                child.gameObject.CollectInChildren(found);
            }
        }

        internal override void OnDestroyed() {
            foreach (var child in transform.children.ToArray()) {
                DestroyImmediate(child.gameObject);
            }
            foreach (var component in components.ToArray()) {
                DestroyImmediate(component);
            }
            all.Remove(this);
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() {
            return gameObject.GetComponent<T>();
        }

        internal override void OnDestroyed() {
            gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool started;

        /// <summary>
        /// Calls the script's own method of that name (Start, Update, OnDestroy...), if it has one.
        /// </summary>
        internal void SendMessage(string methodName) {
            for (var type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType) {
                var method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null) {
                    ((Action)method.CreateDelegate(typeof(Action), this))();
                    return;
                }
            }
        }

        internal override void OnDestroyed() {
            SendMessage("OnDestroy");
            base.OnDestroyed();
        }
    }

    public class Transform : Component {
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) {
            return children[index];
        }

        /// <summary>
        /// This stub keeps the local position, rotation and scale; Unity's SetParent keeps the
        /// world ones by default.
        /// </summary>
        public void SetParent(Transform newParent) {
            if (!ReferenceEquals(parent, null)) { parent.children.Remove(this); }
            parent = newParent;
            if (!ReferenceEquals(newParent, null)) { newParent.children.Add(this); }
        }

        /// <summary>
        /// Turns by eulers degrees; angles read back in [0, 360).
        /// </summary>
        public void Rotate(Vector3 eulers) {
            var angles = localEulerAngles;
            localEulerAngles = new Vector3(Wrap(angles.x + eulers.x), Wrap(angles.y + eulers.y), Wrap(angles.z + eulers.z));
        }

        private static float Wrap(float angle) {
            return (angle % 360f + 360f) % 360f;
        }

        internal override void OnDestroyed() {
            SetParent(null);
            base.OnDestroyed();
        }
    }

    public class RectTransform : Transform {
        public Vector2 sizeDelta { get; set; }
    }

    public static class Resources {
        /// <summary>
        /// Every live object of that type, active or not.
        /// </summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object {
            var found = new List<T>();
            foreach (var gameObject in GameObject.all.ToArray()) {
                if (gameObject is T match) { found.Add(match); }
                foreach (var component in gameObject.components) {
                    if (component is T componentMatch) { found.Add(componentMatch); }
                }
            }
            foreach (var texture in Texture.all) {
                if (texture is T textureMatch) { found.Add(textureMatch); }
            }
            return found.ToArray();
        }
    }
}

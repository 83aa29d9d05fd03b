// Stand-in for the Unity engine: objects, components and the transform hierarchy.
// Written from the calls the game's scripts make; no engine code is reproduced.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // A destroyed object tests false, as in the engine.
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            GameObject clone = Clone(original, parent);
            Engine.Wake(clone);
            return clone;
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            GameObject clone = Clone(original, parent);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            Engine.Wake(clone);
            return clone;
        }

        // Takes effect at the end of the frame, children with the parent.
        public static void Destroy(Object obj) => Engine.destroyQueue.Add((GameObject)obj);

        private static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<object, object>();
            GameObject clone = Copy(original, parent, map);
            // Public fields are copied, references inside the cloned hierarchy point at the copies.
            foreach (var pair in map) {
                if (pair.Key is not Component || pair.Key is Transform) continue;
                // Only public instance fields are carried over; Unity's Instantiate also copies
                // private fields marked to be serialized, which here keep the values a fresh
                // component starts with.
                foreach (var field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
                    object value = field.GetValue(pair.Key);
                    field.SetValue(pair.Value, value != null && map.TryGetValue(value, out object copy) ? copy : value);
                }
            }
            return clone;
        }

        private static GameObject Copy(GameObject original, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(original.name) { layer = original.layer, activeSelf = original.activeSelf };
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component c in original.components.Skip(1)) {
                map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType()));
            }
            foreach (Transform child in original.transform) Copy(child.gameObject, copy.transform, map);
            return copy;
        }
    }

    public class GameObject : Object
    {
        public int layer;
        public bool activeSelf { get; internal set; } = true;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only wakes the object: no OnEnable or OnDisable is sent, as Unity sends when the flag
        /// changes.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            Engine.Wake(this);
        }

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = (T)Attach(new T());
            Engine.Wake(this);
            return component;
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal bool awoken, started;

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
    }

    /// <summary>
    /// Unlike Unity's Behaviour, this one has no enabled flag, so a script can't be switched off
    /// apart from its object.
    /// </summary>
    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        // Runs at once up to the first yield, then once a frame after Update.
        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    // World pose comes from the parent chain (position and rotation); scale stays local.
    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        private Transform parentTransform;
        private readonly List<Transform> children = new List<Transform>();

        public Transform parent {
            get => parentTransform;
            set {
                Vector3 p = position;
                Quaternion r = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = p;
                rotation = r;
            }
        }

        public Vector3 position {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;

        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Matches a direct child's name only; Unity's Transform.Find also follows paths such as
        /// a/b into deeper children.
        /// </summary>
        public Transform Find(string childName) => children.FirstOrDefault(c => c.gameObject.name == childName);
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        // Moves and turns act in the object's own space.
        public void Translate(Vector3 translation) => position += rotation * translation;
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        public void Rotate(float x, float y, float z) => localRotation = localRotation * Quaternion.Euler(x, y, z);
        public void LookAt(Vector3 target) => rotation = Quaternion.LookRotation(target - position, Vector3.up);
    }

    public class RectTransform : Component
    {
        public Vector2 anchoredPosition;
    }
}

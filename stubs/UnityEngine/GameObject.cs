// Stands in for the Unity engine (headless, deterministic): GameObject, Component, Behaviour and Transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool active = true, keepOnLoad, isPrefab;
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool prefab)
        {
            this.name = name;
            isPrefab = prefab;
            transform = (Transform)AddRaw(typeof(Transform));
            if (!prefab) Runtime.objects.Add(this);
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Runtime.Refresh(this, true);
        }

        // Adds without messages.
        internal Component AddRaw(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b && !isPrefab) Runtime.behaviours.Add(b);
            return c;
        }

        // Awake and OnEnable run before this returns (not on prefabs, nor while a scene is being built).
        public T AddComponent<T>() where T : Component
        {
            var c = (T)AddRaw(typeof(T));
            if (c is MonoBehaviour b) Runtime.Refresh(b);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.components) if (c is T t) found.Add(t);
            foreach (Transform child in go.transform.children) Collect(child.gameObject, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T c) return c;
            return default(T);
        }

        // Calls the method on every MonoBehaviour of an active object, with or without the argument.
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour b) received |= Runtime.Send(b, methodName, value, true);
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // A name with '/' is a path: the last parts of an object's hierarchy path (a leading '/' means from the root).
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            foreach (GameObject go in Runtime.objects)
                if (!go.destroyed && go.activeInHierarchy && Matches(go.transform, parts, parts.Length - 1)) return go;
            return null;
        }

        static bool Matches(Transform t, string[] parts, int i)
        {
            if (i < 0) return true;
            if (i == 0 && parts[0] == "") return t == null;
            return t != null && t.name == parts[i] && Matches(t.parent, parts, i - 1);
        }
    }

    public class Component : Object
    {
        [field: NonSerialized] public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour b) Runtime.Refresh(b);
            }
        }
    }

    // Position, rotation and scale relative to the parent; the world values are derived.
    public class Transform : Component
    {
        [NonSerialized] Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        Quaternion localRot = Quaternion.identity;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.TransformPoint(localPosition); }
            set { localPosition = parent == null ? value : parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRot : parent.rotation * localRot; }
            set { localRot = parent == null ? value : Inverse(parent.rotation) * value; }
        }

        /// <summary>
        /// Scales are multiplied axis by axis and rotation is ignored. So a rotated child under a
        /// non-uniformly scaled parent gets a different value here than in Unity, which derives
        /// lossyScale from the world matrix.
        /// </summary>
        public Vector3 lossyScale { get { return parent == null ? localScale : Mul(parent.lossyScale, localScale); } }

        public Vector3 right { get { return rotation * Vector3.right; } }

        // Setting the parent keeps the world position, rotation and scale.
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 p = position, s = lossyScale;
                Quaternion r = rotation;
                Attach(value);
                position = p;
                rotation = r;
                localScale = value == null ? s : Div(s, value.lossyScale);
                Runtime.Refresh(gameObject, true);
            }
        }

        // Re-links without changing the local values.
        internal void Attach(Transform newParent)
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
        }

        /// <summary>
        /// This is internal here, whereas Unity's TransformPoint is public.
        /// </summary>
        internal Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPosition + localRot * Mul(localScale, point);
            return parent == null ? p : parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = parent == null ? position : parent.InverseTransformPoint(position);
            return Div(Inverse(localRot) * (p - localPosition), localScale);
        }

        static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }
        static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z)); }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
    }
}

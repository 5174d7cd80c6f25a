// Stands in for the Unity engine (headless, deterministic): the base Object, destroy, clone and find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        [NonSerialized] readonly int id = ++lastId;
        [NonSerialized] internal bool destroyed;
        string objectName;

        public string name
        {
            get { return this is Component c ? c.gameObject.objectName : objectName; }
            set { if (this is Component c) c.gameObject.objectName = value; else objectName = value; }
        }

        public int GetInstanceID() { return id; }

        // Destroyed objects are "null" for Unity's comparisons.
        public static implicit operator bool(Object exists) { return !ReferenceEquals(exists, null) && !exists.destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = ReferenceEquals(x, null), yNull = ReferenceEquals(y, null);
            if (xNull || yNull) return xNull ? yNull || y.destroyed : x.destroyed;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public override bool Equals(object other) { return (other == null || other is Object) && this == (other as Object); }

        public override int GetHashCode() { return id; }

        public override string ToString() { return destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (obj) Runtime.pendingDestroy.Add(obj);
        }

        /// <summary>
        /// Marks the owning GameObject even when it has a parent, and logs nothing. Only root
        /// objects are checked when a level loads, so a marked child is still destroyed with its
        /// root. Unity instead warns that this only works for root objects.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { GameObjectOf(target).keepOnLoad = true; }

        static GameObject GameObjectOf(Object o) { return o as GameObject ?? ((Component)o).gameObject; }

        public static T Instantiate<T>(T original) where T : Object
        {
            Transform t = GameObjectOf(original).transform;
            return (T)Instantiate(original, t.position, t.rotation);
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<object>();
            foreach (GameObject go in Runtime.objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components) if (type.IsInstanceOfType(c)) found.Add(c);
            }
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }

        // Deep-clones the hierarchy; references into it are remapped to the clone, others are shared.
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = GameObjectOf(original);
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(source, null, map);
            foreach (var pair in map)
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            root.name = source.name + "(Clone)";
            root.transform.position = position;
            root.transform.rotation = rotation;
            Runtime.Refresh(root, true);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { layer = source.layer, tag = source.tag };
            go.active = source.active;
            map[source] = go;
            map[source.transform] = go.transform;
            if (parent != null) go.transform.Attach(parent);
            foreach (Component c in source.components)
                if (!(c is Transform)) map[c] = go.AddRaw(c.GetType());
            foreach (Transform child in source.transform.children.ToArray()) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        /// <summary>
        /// Copies every instance field that lacks NonSerialized, private ones included, whereas
        /// Unity clones only serialized fields. Values other than Object references,
        /// one-dimensional arrays and List&lt;T&gt; are shared with the original rather than
        /// deep-copied, as Unity does for serializable classes.
        /// </summary>
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object clone) ? clone : o;
            if (value is Array a && a.Rank == 1)
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }
}

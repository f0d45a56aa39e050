// Part of the UnityEngine stand-in (a plain headless stand-in for the engine, written from the game's callers): objects, components, transforms, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8 }

    public class Object
    {
        private string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }
        public HideFlags hideFlags { get; set; }

        /// <summary>False for null (nothing is ever destroyed here).</summary>
        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null); }

        public static Object Instantiate(Object original)
        {
            if (original is GameObject || original is Component) return Cloner.Instantiate(original);
            // A shallow copy: lists, arrays and other reference fields stay shared with the
            // original, whereas Unity's Instantiate copies serialized fields into new instances.
            var copy = (Object)original.MemberwiseClone();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        /// <summary>Components (or game objects) of the type on active objects, in creation order.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            if (type.IsAssignableFrom(typeof(GameObject)))
                foreach (var g in Engine.objects.ToArray())
                    if (g.activeInHierarchy) found.Add(g);
            foreach (var c in Engine.components.ToArray())
                if (type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy) found.Add(c);
            return found.ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            tag = "Untagged";
            transform = (Transform)Attach(typeof(Transform), false);
            Engine.objects.Add(this);
        }

        public Transform transform { get; private set; }
        public int layer { get; set; }
        public string tag { get; set; }
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t.parentT)
                    if (!t.gameObject.active) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool wasLive = activeInHierarchy;
            active = value;
            Engine.LivenessChanged(this, wasLive);
        }

        public Collider collider { get { return GetComponent<Collider>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        /// <summary>Active objects only, this one first, then its children depth first.</summary>
        public T GetComponentInChildren<T>()
        {
            T found;
            return activeInHierarchy && FindInChildren(this, out found) ? found : default(T);
        }

        private static bool FindInChildren<T>(GameObject g, out T found)
        {
            foreach (var c in g.components)
                if (c is T t) { found = t; return true; }
            foreach (var child in g.transform.children)
                if (child.gameObject.active && FindInChildren(child.gameObject, out found)) return true;
            found = default(T);
            return false;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(this, includeInactive, list);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject g, bool includeInactive, List<T> list)
        {
            foreach (var c in g.components)
                if (c is T t) list.Add(t);
            foreach (var child in g.transform.children)
                if (includeInactive || child.gameObject.active) Collect(child.gameObject, includeInactive, list);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type) { return Attach(type, true); }

        internal Component Attach(Type type, bool wake)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Engine.Register(c, wake);
            return c;
        }

        /// <summary>Active objects only.</summary>
        public static GameObject Find(string name)
        {
            // Only an exact name matches; unlike Unity, a name containing '/' is not read as a
            // path through the hierarchy.
            foreach (var g in Engine.objects)
                if (g.name == name && g.activeInHierarchy) return g;
            return null;
        }

        public void SendMessage(string methodName) { Engine.SendMessage(this, methodName, null, false); }
        public void SendMessage(string methodName, object value) { Engine.SendMessage(this, methodName, value, true); }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }

        public override string name
        {
            get { return go == null ? base.name : go.name; }
            set { if (go == null) base.name = value; else go.name = value; }
        }

        public Collider collider { get { return go.collider; } }
        public Rigidbody rigidbody { get { return go.rigidbody; } }
        public Camera camera { get { return go.camera; } }
        public AudioSource audio { get { return go.audio; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName) { go.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (this is MonoBehaviour mb) Engine.EnabledChanged(mb);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal Messages messages;
        internal Action update, lateUpdate, fixedUpdate;
        internal Action<Collider> onTriggerEnter;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>Runs the routine at once up to its first yield.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

        public void StopAllCoroutines() { Engine.StopCoroutines(this); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 localPos;
        private Quaternion localRot = Quaternion.identity;
        private Vector3 localScl = Vector3.one;

        /// <summary>Setting it keeps the world position, rotation and scale (Unity 4).</summary>
        public Transform parent
        {
            get { return parentT; }
            set
            {
                if (value == parentT) return;
                Vector3 p = position, s = lossyScale;
                Quaternion r = rotation;
                bool wasLive = go.activeInHierarchy;
                SetParentRaw(value);
                position = p;
                rotation = r;
                localScl = value == null ? s : Divide(s, value.lossyScale);
                Engine.LivenessChanged(go, wasLive);
            }
        }

        internal void SetParentRaw(Transform value)
        {
            if (parentT != null) parentT.children.Remove(this);
            parentT = value;
            if (value != null) value.children.Add(this);
        }

        public Transform GetChild(int index) { return children[index]; }
        /// <summary>
        /// Iterates a copy of the children taken at the start, so adding or reparenting children
        /// inside the loop does not change the sequence; Unity's enumerator reads the live child
        /// list by index.
        /// </summary>
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }
        public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return parentT == null ? localPos : parentT.TransformPoint(localPos); }
            set { localPos = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? localRot : parentT.rotation * localRot; }
            set { localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPos + localRot * Vector3.Scale(localScl, point);
            return parentT == null ? p : parentT.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            if (parentT != null) point = parentT.InverseTransformPoint(point);
            return Divide(Quaternion.Inverse(localRot) * (point - localPos), localScl);
        }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

        /// <summary>Rotates in local space.</summary>
        public void Rotate(Vector3 eulerAngles)
        {
            Quaternion q = localRot * Quaternion.Euler(eulerAngles);
            float n = (float)Math.Sqrt(Quaternion.Dot(q, q));
            localRot = new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 0) rotation = Quaternion.LookRotation(d, worldUp);
        }

        private static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }
    }

    /// <summary>
    /// Instantiate of a game object: copies the hierarchy and every component's fields, pointing
    /// references into the original hierarchy at the copies.
    /// </summary>
    internal static class Cloner
    {
        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        public static Object Instantiate(Object original)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            var source = original as GameObject ?? ((Component)original).gameObject;
            GameObject copy = CreateCopy(source, null, map, pairs);
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = source.transform.position;
            copy.transform.localRotation = source.transform.rotation;
            copy.transform.localScale = source.transform.lossyScale;
            foreach (var pair in pairs)
            {
                if (pair.Key is Behaviour b) ((Behaviour)pair.Value).enabledField = b.enabledField;
                foreach (var f in FieldsOf(pair.Key.GetType()))
                    f.SetValue(pair.Value, MapValue(f.GetValue(pair.Key), map));
            }
            if (copy.activeInHierarchy) Engine.LivenessChanged(copy, false);
            return (Object)map[original];
        }

        private static GameObject CreateCopy(GameObject source, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var g = new GameObject(source.name) { layer = source.layer, tag = source.tag, hideFlags = source.hideFlags };
            g.active = source.active;
            map[source] = g;
            map[source.transform] = g.transform;
            if (parent != null)
            {
                g.transform.SetParentRaw(parent);
                g.transform.localPosition = source.transform.localPosition;
                g.transform.localRotation = source.transform.localRotation;
                g.transform.localScale = source.transform.localScale;
            }
            foreach (var c in source.components)
            {
                if (c is Transform) continue;
                var copy = g.Attach(c.GetType(), false);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (var child in source.transform.children)
                CreateCopy(child.gameObject, g.transform, map, pairs);
            return g;
        }

        // Instance fields declared below the engine's base classes, except [NonSerialized] ones.
        private static FieldInfo[] FieldsOf(Type type)
        {
            FieldInfo[] fields;
            if (fieldCache.TryGetValue(type, out fields)) return fields;
            var list = new List<FieldInfo>();
            // Private fields are copied too unless marked [NonSerialized]; Unity copies only
            // public fields and those marked [SerializeField], leaving the rest at the values the
            // new component starts with.
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                 && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
                foreach (var f in t.GetFields(Declared))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false)) list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        private static object MapValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (value is Delegate) return null;
            object copy;
            if (map.TryGetValue(value, out copy)) return copy;
            if (value is Object) return value;
            Type type = value.GetType();
            if (value is Array array && array.Rank == 1)
            {
                var a = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = a;
                for (int i = 0; i < a.Length; i++) a.SetValue(MapValue(array.GetValue(i), map), i);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                map[value] = list;
                foreach (var item in (IList)value) list.Add(MapValue(item, map));
                return list;
            }
            if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly)
            {
                copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true)
                    : RuntimeHelpers.GetUninitializedObject(type);
                map[value] = copy;
                foreach (var f in FieldsOf(type)) f.SetValue(copy, MapValue(f.GetValue(value), map));
                return copy;
            }
            // Other reference values, such as a Dictionary, end up shared between original and
            // copy; Unity does not serialize such fields, so its clones keep their own initial
            // values.
            return value;
        }
    }
}

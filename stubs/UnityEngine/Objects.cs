// Stand-in for the Unity engine: the object model (Object, GameObject, Component, Behaviour, MonoBehaviour),
// Instantiate with Unity's copy of serialized fields, and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        /// <summary>A destroyed object equals null, as in Unity.</summary>
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        /// <summary>
        /// Gives just the name, unlike Unity, which adds the object's type in parentheses after it.
        /// </summary>
        public override string ToString() => name;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static T Instantiate<T>(T original) where T : Object
        {
            return Clone(original, null, false, default, default);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object
        {
            return Clone(original, parent, true, position, rotation);
        }

        public static void Destroy(Object obj, float t = 0)
        {
            Host.destroys.Add((obj, Time.time + t));
        }

        public static void DestroyImmediate(Object obj)
        {
            Host.DestroyNow(obj);
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        /// <summary>Only objects active in the hierarchy are found, as in Unity.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
        }

        /// <summary>
        /// Clones the whole hierarchy with every component. Serialized fields (public or [SerializeField]) are
        /// copied, lists, arrays and [Serializable] classes deeply, and references into the cloned hierarchy are
        /// pointed at their clones. Then all Awakes run, then all OnEnables.
        /// </summary>
        static T Clone<T>(T original, Transform parent, bool placed, Vector3 position, Quaternion rotation) where T : Object
        {
            var source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            var root = CopyTree(source, map, pairs);
            root.name = source.name + "(Clone)";
            foreach (var (from, to) in pairs)
            {
                foreach (var field in SerializedFields(from.GetType()))
                {
                    field.SetValue(to, CopyValue(field.GetValue(from), map));
                }
            }

            root.transform.SetParent(parent, false);
            if (placed)
            {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }

            if (root.activeInHierarchy)
            {
                Host.ActiveChanged(root, true);
            }

            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(source.name) { layer = source.layer, active = source.active };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (var component in source.components.Where(x => !(x is Transform)))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(clone);
                map[component] = clone;
                pairs.Add((component, clone));
            }

            foreach (var child in source.transform.children)
            {
                CopyTree(child.gameObject, map, pairs).transform.SetParent(copy.transform, false);
            }

            return copy;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (; type != null; type = type.BaseType)
            {
                foreach (var field in type.GetFields(flags))
                {
                    // A public field marked [NonSerialized] is still copied here, unlike Unity's
                    // Instantiate, which leaves such a field at the clone's own initial value.
                    if (!field.IsInitOnly && (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                        && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        yield return field;
                    }
                }
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var clone) ? clone : o;
                case Array array:
                    var arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                    }

                    return arrayCopy;
                case IList list when value.GetType().IsGenericType:
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                    {
                        listCopy.Add(CopyValue(item, map));
                    }

                    return listCopy;
            }

            var type = value.GetType();
            if (type.IsValueType || type == typeof(string) || !type.Attributes.HasFlag(TypeAttributes.Serializable))
            {
                // An instance of a class without [Serializable] is returned as is, so clone and
                // original share it; Unity does not serialize such a field, so its clone keeps the
                // value its own construction gave.
                return value;
            }

            var copy = RuntimeHelpers.GetUninitializedObject(type);
            foreach (var field in SerializedFields(type))
            {
                field.SetValue(copy, CopyValue(field.GetValue(value), map));
            }

            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;

        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            all.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy)
            {
                Host.ActiveChanged(this, !was);
            }
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds the RequireComponent types first; Awake and OnEnable run at once in an active hierarchy.</summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var required in require.types.Where(t => GetComponent(t) == null))
                {
                    AddComponent(required);
                }
            }

            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            if (activeInHierarchy && component is MonoBehaviour behaviour)
            {
                Host.Wake(new List<MonoBehaviour> { behaviour });
            }

            return component;
        }

        /// <summary>Finds interfaces too.</summary>
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);

        /// <summary>Skips inactive children, as Unity does by default.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            return Host.Tree(this, true).SelectMany(g => g.components).OfType<T>().ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here: switching it sends no OnEnable or OnDisable, unlike Unity's enabled
        /// property, which does.
        /// </summary>
        public bool enabled = true;
    }

    /// <summary>Its messages (Awake, Start, Update, …) are found by name, private ones too.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
    }
}

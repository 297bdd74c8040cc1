// Stand-in for Unity's engine (UnityEngine), not the engine itself: the object model that the
// game's scripts use (objects, components, transforms, prefabs and their copies).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
        internal bool destroyed;

        public static implicit operator bool(Object o) => o != null;
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();

        // copies a hierarchy as Unity does: new components with the original's public fields,
        // references into the copied hierarchy pointed at the copies
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = original is Component c ? c.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            bool building = PlayerLoop.building;
            PlayerLoop.building = true;
            GameObject copy = Copy(source, null, map);
            PlayerLoop.building = building;
            copy.name = source.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                foreach (var field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    object value = field.GetValue(pair.Key);
                    // Only public instance fields are copied here; Unity also copies private
                    // fields marked SerializeField and leaves out public fields marked
                    // NonSerialized.
                    field.SetValue(pair.Value, value is Object o && map.TryGetValue(o, out var mapped) ? mapped : value);
                }
            copy.Refresh();
            return original is Component ? map[original] : copy;
        }

        static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, activeSelf = source.activeSelf };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.SetParent(parent);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.rotation = source.transform.rotation;
            foreach (var component in source.components.Where(k => !(k is Transform)))
            {
                var made = (Component)Activator.CreateInstance(component.GetType(), true);
                made.gameObject = copy;
                if (component is Behaviour b)
                    ((Behaviour)made).enabled = b.enabled;
                copy.components.Add(made);
                map[component] = made;
            }
            foreach (var child in source.transform.children)
                Copy(child.gameObject, copy.transform, map);
            return copy;
        }

        public static void Destroy(Object obj, float t = 0)
        {
            PlayerLoop.destroys.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : (GameObject)target;
            go.transform.root.gameObject.keep = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return PlayerLoop.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool prefab, keep;
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; internal set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            PlayerLoop.objects.Add(this);
            AddComponent<Transform>();
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        internal bool live => !destroyed && !transform.root.gameObject.prefab;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            Refresh();
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            activeSelf = value;
            Refresh();
        }

        // sends Awake, OnEnable and OnDisable as the object's state now asks
        internal void Refresh()
        {
            if (PlayerLoop.building)
                return;
            bool on = live && activeInHierarchy;
            foreach (var b in components.OfType<MonoBehaviour>().ToArray())
                b.Refresh(on);
            foreach (var child in transform.children.ToArray())
                child.gameObject.Refresh();
        }

        public static GameObject Find(string name)
        {
            // Only an exact name matches here; Unity's Find also takes a slash-separated path
            // through the hierarchy.
            return PlayerLoop.Live().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return PlayerLoop.Live().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set { isEnabled = value; gameObject?.Refresh(); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, on, started;
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        internal void Refresh(bool live)
        {
            if (live && !awoken)
            {
                awoken = true;
                Send("Awake");
            }
            if (live && enabled != on)
            {
                on = enabled;
                Send(on ? "OnEnable" : "OnDisable");
            }
            else if (!live && on)
            {
                on = false;
                Send("OnDisable");
            }
        }

        // calls a message by name, whatever its access; an exception is logged as Unity does
        internal object Send(string message, params object[] args)
        {
            MethodInfo method;
            lock (methods)
            {
                string key = GetType().FullName + "." + message;
                if (!methods.TryGetValue(key, out method))
                    methods[key] = method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            try
            {
                return method?.Invoke(this, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(GetType().Name + "." + message + ": " + e.InnerException);
                return null;
            }
        }

        public void StartCoroutine(string methodName)
        {
            if (Send(methodName) is System.Collections.IEnumerator routine)
                PlayerLoop.Resume(new PlayerLoop.Coroutine { owner = this, routine = routine });
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion rotation;

        public Transform root => parent == null ? this : parent.root;

        public Vector3 position
        {
            // World position only adds the parents' local positions here; Unity also applies each
            // parent's rotation and scale.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            // The local position is kept here, so the world position moves with the new parent;
            // Unity's SetParent keeps the world position by default.
            parent = newParent;
            newParent?.children.Add(this);
            gameObject.Refresh();
        }

        public void Rotate(Vector3 eulers)
        {
            // Angles are simply summed here and never wrapped; Unity composes the turn as a
            // quaternion and reads eulerAngles back in the range 0 to 360.
            rotation.eulerAngles += eulers;
        }
    }
}

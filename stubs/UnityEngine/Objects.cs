// A stand-in for the Unity engine's objects, components and frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public class Object
    {
        public string name { get; set; }

        /// <summary>
        /// Accepts only GameObjects, and any other type fails the cast; Unity also copies
        /// components and assets. The copy has no parent.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)(Object)((GameObject)(Object)original).Clone(null);

        public static void Destroy(Object obj, float t = 0) => Engine.Destroy(obj, t);

        // Fields the engine copies and fills: public ones and those marked SerializeField.
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (; type != typeof(Component); type = type.BaseType)
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        yield return f;
        }
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        public int layer;
        public bool activeSelf { get; private set; } = true;
        internal bool inScene, destroyed;

        public GameObject(string name = "GameObject") : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            this.inScene = inScene;
            AddComponent(new Transform());
            if (inScene) Engine.scene.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only sets the flag; Unity also sends OnEnable or OnDisable to the object's scripts.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }

        public T AddComponent<T>() where T : Component, new() => (T)AddComponent(new T());

        internal Component AddComponent(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        internal IEnumerable<T> All<T>() => components.OfType<T>();

        public T[] GetComponentsInChildren<T>()
        {
            IEnumerable<T> found = All<T>();
            foreach (Transform child in transform)
                if (child.gameObject.activeInHierarchy) found = found.Concat(child.gameObject.GetComponentsInChildren<T>());
            return found.ToArray();
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform child in transform)
                foreach (GameObject go in child.gameObject.SelfAndDescendants()) yield return go;
        }

        // A copy in the scene: its components with their serialized field values, and its children.
        internal GameObject Clone(Transform parent)
        {
            GameObject copy = new GameObject(name + "(Clone)") { layer = layer, activeSelf = activeSelf };
            foreach (Component c in components.Skip(1))
            {
                Component n = copy.AddComponent((Component)Activator.CreateInstance(c.GetType(), true));
                foreach (FieldInfo f in SerializedFields(c.GetType())) f.SetValue(n, f.GetValue(c));
            }
            copy.transform.SetParent(parent);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            foreach (Transform child in transform) child.gameObject.Clone(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        /// <summary>
        /// A component of a destroyed object throws UnityException here, where Unity throws
        /// MissingReferenceException; GameObject.GetComponent here makes no such check.
        /// </summary>
        public T GetComponent<T>() => gameObject.destroyed ? throw new UnityException("The object of type " + GetType().Name + " has been destroyed but you are still trying to access it.") : gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>
        /// Returns nothing, so a coroutine can't be stopped; Unity returns a Coroutine handle.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    /// <summary>
    /// Has no scale: position and rotation combine only the parents' positions and rotations, where
    /// Unity also applies each parent's scale.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Transform parent => parentTransform;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * new Vector3(1, 0, 0);
        public Vector3 forward => rotation * new Vector3(0, 0, 1);

        // Keeps the world position and rotation.
        public void SetParent(Transform newParent)
        {
            Vector3 p = position;
            Quaternion r = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            position = p;
            rotation = r;
        }

        public void DetachChildren()
        {
            foreach (Transform child in this) child.SetParent(null);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time => (float)Engine.now;
    }

    /// <summary>
    /// The stand-in's own frame loop, driven by the host: RunFrame runs one frame.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, double at)> coroutines = new List<(MonoBehaviour, IEnumerator, double)>();
        static readonly List<(Object target, double at)> destroys = new List<(Object, double)>();
        internal static double now;

        /// <summary>Empties the scene, as loading a new scene does.</summary>
        public static void Reset()
        {
            scene.Clear();
            coroutines.Clear();
            destroys.Clear();
            now = 0;
        }

        static bool Live(Component c) => c.gameObject.inScene && c.gameObject.activeInHierarchy;

        internal static IEnumerable<T> Active<T>() => scene.Where(go => go.activeInHierarchy).SelectMany(go => go.All<T>());

        /// <summary>
        /// Of the script messages, only Start, Update and OnDestroy are sent; Unity also sends
        /// Awake, OnEnable, LateUpdate and others.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            now += deltaTime;
            MonoBehaviour[] behaviours = Active<MonoBehaviour>().Where(b => b.enabled).ToArray();
            foreach (MonoBehaviour b in behaviours)
                if (!b.started && Live(b)) { b.started = true; Call(b, "Start"); }
            foreach (MonoBehaviour b in behaviours)
                if (b.started && b.enabled && Live(b)) Call(b, "Update");
            foreach (var c in coroutines.ToArray())
            {
                if (!Live(c.owner)) coroutines.Remove(c);
                else if (now >= c.at) { coroutines.Remove(c); Step(c.owner, c.routine); }
            }
            foreach (var d in destroys.ToArray())
            {
                if (d.at > now) continue;
                destroys.Remove(d);
                // The scripts destroy only GameObjects.
                GameObject go = (GameObject)d.target;
                go.transform.SetParent(null);
                foreach (GameObject g in go.SelfAndDescendants().ToArray())
                {
                    foreach (MonoBehaviour b in g.All<MonoBehaviour>()) Call(b, "OnDestroy");
                    g.inScene = false;
                    g.destroyed = true;
                    scene.Remove(g);
                }
            }
        }

        static void Call(MonoBehaviour b, string method)
        {
            MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            Guard(() => m?.Invoke(b, null));
        }

        // As in the engine, an exception in a script is logged and the frame goes on.
        static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogError((e as TargetInvocationException)?.InnerException ?? e); }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine) => Step(owner, routine);

        // Runs the coroutine to its next yield; it resumes after Update once its wait has passed.
        static void Step(MonoBehaviour owner, IEnumerator routine)
        {
            bool more = false;
            Guard(() => more = routine.MoveNext());
            if (more) coroutines.Add((owner, routine, now + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
        }

        internal static void Destroy(Object target, float delay) => destroys.Add((target, now + delay));
    }
}

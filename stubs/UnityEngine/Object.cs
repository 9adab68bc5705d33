// Stand-in for the Unity engine (not Unity itself): objects, components, behaviours and the small
// static services the scripts call. What the engine does around them sits on Host (Host.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal static int lastId;
        readonly int id = ++lastId;
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }
        public int GetInstanceID() => id;
        public override bool Equals(object other) => other is Object o && this == o;
        public override int GetHashCode() => id;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;

        /// <summary>
        /// Destroys at once, unlike Unity, which delays destruction until after the current frame's
        /// update loop.
        /// </summary>
        public static void Destroy(Object o) => Host.Destroy(o);
        /// <summary>
        /// Only a GameObject can be cloned here; passing a component throws InvalidCastException,
        /// unlike Unity, which clones the component's GameObject and returns the matching
        /// component.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent = null) where T : Object =>
            (T)(Object)Host.Clone((GameObject)(Object)original, parent);
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Host.components.OfType<T>().Where(c => (c as Component).gameObject.activeInHierarchy).ToArray();
        public static void DontDestroyOnLoad(Object o)
        {
            var go = o as GameObject ?? (o as Component)?.gameObject;
            if (go) go.MoveToScene(Host.keep);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal Host.SceneData scene;
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            scene = Host.SceneForNew();
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Host.objects.Add(this);
        }

        public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            Host.RefreshTree(this);
        }

        internal void MoveToScene(Host.SceneData target)
        {
            scene = target;
            foreach (var child in transform.children) child.gameObject.MoveToScene(target);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T), true);

        internal Component AddComponent(Type type, bool required)
        {
            if (required)
                foreach (var r in type.GetCustomAttributes<RequireComponent>(true))
                    if (GetComponent(r.type) is null) AddComponent(r.type, true);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Host.components.Add(c);
            Host.FillSerialized(c);
            Host.Refresh(c);
            return c;
        }

        Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>()
        {
            if (activeInHierarchy && TryGetComponent(out T found)) return found;
            foreach (var child in transform.children)
            {
                var c = child.gameObject.GetComponentInChildren<T>();
                if (c != null) return c;
            }
            return default;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set { isEnabled = value; Host.Refresh(this); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started;
        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine) => Host.routines.RemoveAll(c => c.routine == routine);
        public void StopCoroutine(Coroutine routine) => Host.routines.Remove(routine);
        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T { name = typeof(T).Name };
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
    }

    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public sealed class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) => this.type = type;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Time
    {
        /// <summary>
        /// Every frame lasts a fixed 0.02 seconds here, unlike Unity, where deltaTime follows the
        /// real frame time.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float smoothDeltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is a fixed 1000 by 700 pixels, unlike Unity, which reports the actual window
        /// size.
        /// </summary>
        public static int width => 1000;
        public static int height => 700;
    }

    public static class Application
    {
        public static bool isPlaying => true;
    }

    public static class Random
    {
        /// <summary>
        /// Seeded with 0, so every run repeats the same numbers, unlike Unity, which seeds its
        /// generator differently at each start.
        /// </summary>
        internal static System.Random source = new(0);
        public static float Range(float min, float max) => min + (float)source.NextDouble() * (max - min);
    }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        public static CursorLockMode lockState;
    }
}

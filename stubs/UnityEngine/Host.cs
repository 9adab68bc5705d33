// Stand-in for the Unity engine (not Unity itself): Host is what the Unity editor and player do around the
// scripts: scenes, the frame loop, messages, coroutines, cloning, the nav mesh and the player's input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.AI;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        internal sealed class SceneData { public string name; }

        internal static readonly List<GameObject> objects = new();
        internal static readonly List<Component> components = new();
        internal static readonly List<SceneData> scenes = new();
        internal static readonly List<Coroutine> routines = new();
        internal static SceneData active, keep = new() { name = "DontDestroyOnLoad" };
        static SceneData building;
        static int deferring;
        static readonly Dictionary<string, Action> sceneBuilders = new();
        static readonly List<Action> nextFrame = new();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new();
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static SceneData SceneForNew()
        {
            if (building != null) return building;
            if (active == null) scenes.Add(active = new SceneData { name = "" });
            return active;
        }

        // ---- scenes ----
        public static void RegisterScene(string name, Action build) => sceneBuilders[name] = build;

        /// <summary>
        /// The scene is built at once during this call, unlike Unity, whose SceneManager.LoadScene
        /// finishes loading in the next frame.
        /// </summary>
        internal static void LoadScene(string name, bool additive)
        {
            if (!sceneBuilders.TryGetValue(name, out var build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            var previous = active;
            if (!additive)
            {
                foreach (var go in scenes.SelectMany(Roots).ToList()) Destroy(go);
                scenes.Clear();
            }
            var scene = new SceneData { name = name };
            scenes.Add(scene);
            if (!additive) active = scene;
            building = scene;
            deferring++;
            try { build(); }
            finally { deferring--; building = null; }
            foreach (var c in components.ToList()) Refresh(c);
            if (!additive) SceneManager.RaiseActiveSceneChanged(new Scene { data = previous }, new Scene { data = scene });
        }

        internal static AsyncOperation UnloadScene(string name)
        {
            var operation = new AsyncOperation();
            var scene = scenes.FirstOrDefault(s => s.name == name);
            nextFrame.Add(() =>
            {
                foreach (var go in Roots(scene)) Destroy(go);
                scenes.Remove(scene);
                operation.Complete();
            });
            return operation;
        }

        internal static List<GameObject> Roots(SceneData scene) => objects.Where(g => g.scene == scene && g.transform.parent is null).ToList();

        // ---- lifecycle ----
        internal static void Send(Component c, string message, params object[] args)
        {
            if (c is not MonoBehaviour || c.destroyed) return;
            var key = (c.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
                messages[key] = method = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null) Guard(() => method.Invoke(c, args));
        }

        // a script's exception is logged and the game goes on, as in Unity
        static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                var frame = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
                Debug.LogError($"{e.GetType().Name}: {e.Message} {frame}");
            }
        }

        internal static void Refresh(Component c)
        {
            if (deferring > 0 || c is not MonoBehaviour b || b.destroyed) return;
            bool active = b.gameObject.activeInHierarchy;
            if (active && !b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
                if (b.destroyed) return;
            }
            bool wanted = active && b.enabled;
            if (wanted != b.live) SetLive(b, wanted);
        }

        static void SetLive(MonoBehaviour b, bool live)
        {
            b.live = live;
            // Disabling the behaviour alone also stops its coroutines here, unlike Unity, which
            // stops them only when the GameObject is deactivated or the behaviour is destroyed.
            if (!live) routines.RemoveAll(r => r.owner == b);
            Send(b, live ? "OnEnable" : "OnDisable");
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (var c in go.components.ToList()) Refresh(c);
            foreach (var child in go.transform.children.ToList()) RefreshTree(child.gameObject);
        }

        internal static void Destroy(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) Destroy(child.gameObject);
                foreach (var c in go.components.Where(c => c is not Transform).ToList()) Destroy(c);
                go.transform.parent?.children.Remove(go.transform);
                go.destroyed = go.transform.destroyed = true;
                objects.Remove(go);
                return;
            }
            if (o is MonoBehaviour b && b.live) SetLive(b, false);
            o.destroyed = true;
            if (o is Component component)
            {
                component.gameObject.components.Remove(component);
                components.Remove(component);
            }
        }

        // Unity's serializer gives serialized lists, arrays and strings an empty value
        internal static void FillSerialized(Component c)
        {
            if (c is not MonoBehaviour) return;
            for (var t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(Fields).Where(f => Serialized(f) && f.GetValue(c) == null))
                {
                    var ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(c, "");
                    else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                }
        }

        internal static bool Serialized(FieldInfo f) => f.IsPublic || f.IsDefined(typeof(SerializeField));

        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            deferring++;
            GameObject copy;
            try
            {
                copy = CloneTree(original, parent, map);
                copy.name = original.name + "(Clone)";
                // Fields of types defined in this stub assembly are copied whether serialized or
                // not, while Unity's Instantiate copies only serialized state.
                foreach (var (from, to) in map.Where(p => p.Key is Component and not Transform))
                    for (var t = from.GetType(); t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
                        foreach (var f in t.GetFields(Fields).Where(f => t.Assembly == typeof(Host).Assembly || Serialized(f)))
                            f.SetValue(to, Remap(f.GetValue(from), map));
            }
            finally { deferring--; }
            if (deferring == 0) RefreshTree(copy);
            return copy;
        }

        static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name) { tag = original.tag, layer = original.layer, activeSelf = original.activeSelf };
            map[original] = go;
            map[original.transform] = go.transform;
            go.transform.SetParent(parent, false);
            go.transform.localPosition = original.transform.localPosition;
            go.transform.localRotation = original.transform.localRotation;
            go.transform.localScale = original.transform.localScale;
            foreach (var c in original.components.Where(c => c is not Transform)) map[c] = go.AddComponent(c.GetType(), false);
            foreach (var child in original.transform.children) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.GetValueOrDefault(o, o);
            if (value is not IList list || value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() != typeof(List<>)) return value;
            var copy = value is Array a ? Array.CreateInstance(a.GetType().GetElementType(), a.Length) : (IList)Activator.CreateInstance(value.GetType());
            for (int i = 0; i < list.Count; i++)
                if (copy is Array array) array.SetValue(Remap(list[i], map), i);
                else copy.Add(Remap(list[i], map));
            return copy;
        }

        internal static Object Find(int instanceId) =>
            objects.Cast<Object>().Concat(components).FirstOrDefault(o => o.GetInstanceID() == instanceId);

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            routines.Add(c);
            Step(c);
            return c;
        }

        /// <summary>
        /// A yielded value is ignored and the routine resumes in the next frame, unlike Unity,
        /// which honours yield instructions such as WaitForEndOfFrame or waiting on another
        /// Coroutine.
        /// </summary>
        static void Step(Coroutine c)
        {
            bool more = false;
            Guard(() => more = c.routine.MoveNext());
            if (!more) routines.Remove(c);
        }

        // ---- frames ----
        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        /// <summary>
        /// Every frame runs FixedUpdate and the physics step exactly once, unlike Unity, which runs
        /// them zero or more times per frame depending on elapsed time.
        /// </summary>
        static void Frame()
        {
            foreach (var action in nextFrame.ToList()) { nextFrame.Remove(action); action(); }
            foreach (var b in Live())
                if (b.live && !b.started) { b.started = true; Send(b, "Start"); }
            Each("FixedUpdate");
            Physics.Step();
            Each("Update");
            foreach (var c in routines.ToList())
                if (routines.Contains(c)) Step(c);
            foreach (var agent in components.OfType<NavMeshAgent>().ToList()) agent.Move();
            Each("LateUpdate");
            Mouse.current.leftButton.wasPressedThisFrame = false;
            Mouse.current.scroll.y.value = 0;
        }

        static List<MonoBehaviour> Live() => components.OfType<MonoBehaviour>().Where(b => b.live).ToList();

        static void Each(string message)
        {
            foreach (var b in Live())
                if (b.live && b.started) Send(b, message);
        }

        // ---- nav mesh: a walkable box with an area mask (1 = land, 8 = water in this game) ----
        public static void AddNavBox(Vector3 center, Vector3 size, int areaMask) =>
            NavMesh.boxes.Add((center - size / 2, center + size / 2, areaMask));

        // ---- input ----
        public static void MoveCursor(float x, float y)
        {
            Mouse.current.position.x.value = x;
            Mouse.current.position.y.value = y;
        }

        public static void PressLeftButton()
        {
            var button = Mouse.current.leftButton;
            button.wasPressedThisFrame = !button.isPressed;
            button.isPressed = true;
        }

        public static void ReleaseLeftButton() => Mouse.current.leftButton.isPressed = false;
        public static void HoldKey(string name) => Keyboard.current.keys[name].isPressed = true;
        public static void ReleaseKey(string name) => Keyboard.current.keys[name].isPressed = false;
        public static void Scroll(float y) => Mouse.current.scroll.y.value = y;
        public static InputAction.CallbackContext InputContext(object value) => new() { value = value };

        // ---- reset, for tests ----
        public static void Reset()
        {
            foreach (var go in objects.Where(g => g.transform.parent is null).ToList()) Destroy(go);
            objects.Clear();
            components.Clear();
            scenes.Clear();
            routines.Clear();
            nextFrame.Clear();
            active = null;
            NavMesh.boxes.Clear();
            Physics.Reset();
            Mouse.current = new Mouse();
            Keyboard.current = new Keyboard();
            Cursor.lockState = CursorLockMode.None;
            Object.lastId = 0;
            Random.source = new System.Random(0);
        }
    }
}

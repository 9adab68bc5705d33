// Stand-in for the Unity engine (not Unity itself) and the packages the scripts use: scenes, the nav mesh,
// the input system, UI, TextMesh Pro and JsonUtility.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public event Action<AsyncOperation> completed;

        internal void Complete() => completed?.Invoke(this);
    }

    // serialized fields: primitives, enums, strings, [Serializable] structs; an Object as {"instanceID":N}
    public static class JsonUtility
    {
        static IEnumerable<FieldInfo> Fields(Type t) =>
            t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(Host.Serialized);

        public static string ToJson(object obj)
        {
            var json = new StringBuilder();
            Write(json, obj);
            return json.ToString();
        }

        static void Write(StringBuilder json, object value)
        {
            switch (value)
            {
                case Object o: json.Append("{\"instanceID\":").Append(o ? o.GetInstanceID() : 0).Append('}'); break;
                case null: json.Append("{\"instanceID\":0}"); break;
                case string s: json.Append(JsonSerializer.Serialize(s)); break;
                case bool b: json.Append(b ? "true" : "false"); break;
                case Enum e: json.Append(Convert.ToInt64(e)); break;
                case IConvertible c: json.Append(c.ToString(CultureInfo.InvariantCulture)); break;
                // An array or List<T> field lands in this default branch and is written as an
                // object of that type's serialized fields, not as a JSON array as in Unity.
                default:
                    json.Append('{');
                    string separator = "";
                    foreach (var f in Fields(value.GetType()))
                    {
                        json.Append(separator).Append('"').Append(f.Name).Append("\":");
                        Write(json, f.GetValue(value));
                        separator = ",";
                    }
                    json.Append('}');
                    break;
            }
        }

        public static T FromJson<T>(string json) => (T)Read(JsonDocument.Parse(json).RootElement, typeof(T));

        static object Read(JsonElement e, Type t)
        {
            if (typeof(Object).IsAssignableFrom(t)) return Host.Find(e.GetProperty("instanceID").GetInt32());
            if (t == typeof(string)) return e.GetString();
            if (t == typeof(bool)) return e.GetBoolean();
            if (t.IsEnum) return Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive) return Convert.ChangeType(e.GetRawText(), t, CultureInfo.InvariantCulture);
            object result = Activator.CreateInstance(t);
            foreach (var f in Fields(t))
                if (e.TryGetProperty(f.Name, out var p)) f.SetValue(result, Read(p, f.FieldType));
            return result;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal Host.SceneData data;
        public string name => data?.name;
        public GameObject[] GetRootGameObjects() => Host.Roots(data).ToArray();
    }

    public static class SceneManager
    {
        public static event Action<Scene, Scene> activeSceneChanged;
        internal static void RaiseActiveSceneChanged(Scene previous, Scene next) => activeSceneChanged?.Invoke(previous, next);

        public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single) => Host.LoadScene(name, mode == LoadSceneMode.Additive);
        public static AsyncOperation UnloadSceneAsync(string name) => Host.UnloadScene(name);
        public static Scene GetSceneByName(string name) => new() { data = Host.scenes.FirstOrDefault(s => s.name == name) };
    }
}

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
        public float distance;
    }

    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public class NavMeshPath
    {
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public static class NavMesh
    {
        internal static readonly List<(Vector3 min, Vector3 max, int mask)> boxes = new();

        // the nearest point of a box whose area mask meets areaMask
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { distance = float.PositiveInfinity };
            foreach (var (min, max, mask) in boxes.Where(b => (b.mask & areaMask) != 0))
            {
                var p = new Vector3(Math.Clamp(sourcePosition.x, min.x, max.x), Math.Clamp(sourcePosition.y, min.y, max.y), Math.Clamp(sourcePosition.z, min.z, max.z));
                float d = Vector3.Distance(sourcePosition, p);
                if (d < hit.distance) hit = new NavMeshHit { position = p, distance = d };
            }
            return hit.distance <= maxDistance;
        }
    }

    // walks a straight line to the nearest point of its areas to the destination
    public class NavMeshAgent : Behaviour
    {
        public int areaMask = -1;
        public float speed = 3.5f;
        Vector3? destination;

        public bool hasPath => destination.HasValue;
        public void ResetPath() => destination = null;

        /// <summary>
        /// This always returns true and never reports PathInvalid, unlike Unity, which returns
        /// false when no path is found. Here the status only tells whether the target lies within
        /// 0.1 of a box in the mask.
        /// </summary>
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            path.status = NavMesh.SamplePosition(targetPosition, out _, 0.1f, areaMask) ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathPartial;
            return true;
        }

        /// <summary>
        /// The destination is set at once, so hasPath is true right after the call, while Unity may
        /// leave the path pending for a while.
        /// </summary>
        public bool SetDestination(Vector3 target)
        {
            if (!NavMesh.SamplePosition(target, out var hit, float.PositiveInfinity, areaMask)) return false;
            destination = hit.position;
            return true;
        }

        /// <summary>
        /// The agent moves at full speed from the first step and turns instantly, unlike Unity's
        /// agent, which accelerates and turns at a limited angular speed.
        /// </summary>
        internal void Move()
        {
            if (!destination.HasValue || !enabled || !gameObject.activeInHierarchy) return;
            Vector3 to = destination.Value - transform.position;
            float step = speed * Time.deltaTime;
            if (to.magnitude <= step)
            {
                transform.position = destination.Value;
                destination = null;
                return;
            }
            transform.position += to.normalized * step;
            if (new Vector3(to.x, 0, to.z).magnitude > 1e-3f) transform.rotation = Quaternion.LookRotation(new Vector3(to.x, 0, to.z), Vector3.up);
        }
    }
}

namespace UnityEngine.InputSystem
{
    public class AxisControl
    {
        internal float value;
        public float ReadValue() => value;
        public bool IsActuated() => value != 0;
    }

    public class ButtonControl
    {
        public bool isPressed { get; internal set; }
        public bool wasPressedThisFrame { get; internal set; }
    }

    public class Vector2Control
    {
        public readonly AxisControl x = new(), y = new();
        public Vector2 ReadValue() => new(x.value, y.value);
    }

    public class Mouse
    {
        public static Mouse current { get; internal set; } = new();
        public readonly Vector2Control position = new(), scroll = new();
        public readonly ButtonControl leftButton = new();

        internal Mouse() => position.x.value = position.y.value = -1; // off the screen until the host moves it
    }

    public class Keyboard
    {
        public static Keyboard current { get; internal set; } = new();
        internal readonly Dictionary<string, ButtonControl> keys =
            new[] { "w", "a", "s", "d", "up", "down", "left", "right", "ctrl", "space" }.ToDictionary(k => k, k => new ButtonControl());

        /// <summary>
        /// This builds a new control on each read with only isPressed set, so its
        /// wasPressedThisFrame is always false, unlike Unity's anyKey.
        /// </summary>
        public ButtonControl anyKey => new() { isPressed = keys.Values.Any(k => k.isPressed) };
        public ButtonControl wKey => keys["w"];
        public ButtonControl aKey => keys["a"];
        public ButtonControl sKey => keys["s"];
        public ButtonControl dKey => keys["d"];
        public ButtonControl upArrowKey => keys["up"];
        public ButtonControl downArrowKey => keys["down"];
        public ButtonControl leftArrowKey => keys["left"];
        public ButtonControl rightArrowKey => keys["right"];
        public ButtonControl ctrlKey => keys["ctrl"];
    }

    public class InputAction
    {
        public struct CallbackContext
        {
            internal object value;
            /// <summary>
            /// A stored value of another type gives default here, where Unity throws.
            /// </summary>
            public T ReadValue<T>() where T : struct => value is T t ? t : default;
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public bool interactable = true;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TMP_Text : Behaviour
    {
        public string text = "";
    }

    public class TMP_Dropdown : Behaviour
    {
        public class OptionData
        {
            public string text;
        }

        public List<OptionData> options = new();
        public TMP_Text captionText;
        int selected;

        public int value
        {
            get => selected;
            // Setting the value raises no event here, unlike the TextMesh Pro dropdown, which
            // invokes onValueChanged.
            set { selected = Mathf.Clamp(value, 0, options.Count - 1); RefreshShownValue(); }
        }

        public void AddOptions(List<OptionData> newOptions)
        {
            options.AddRange(newOptions);
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            if (captionText) captionText.text = selected >= 0 && selected < options.Count ? options[selected].text : "";
        }
    }
}

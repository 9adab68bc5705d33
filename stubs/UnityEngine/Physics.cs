// Stand-in for the Unity engine (not Unity itself): box colliders, rigidbodies, raycasts, cameras and the
// mesh, material and texture data the scripts read. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        internal abstract (Vector3 min, Vector3 max) Bounds();

        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t; t = t.parent)
                    if (t.TryGetComponent(out Rigidbody body)) return body;
                return null;
            }
        }
    }

    // an axis-aligned box in world space: the transform's rotation is ignored
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override (Vector3 min, Vector3 max) Bounds()
        {
            Vector3 c = transform.position + Vector3.Scale(transform.lossyScale, center);
            Vector3 s = Vector3.Scale(transform.lossyScale, size) / 2;
            Vector3 h = new(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
            return (c - h, c + h);
        }
    }

    public enum ForceMode { Force, Impulse, VelocityChange, Acceleration }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => velocity += mode switch
        {
            ForceMode.Force => force / mass * Time.fixedDeltaTime,
            ForceMode.Impulse => force / mass,
            ForceMode.Acceleration => force * Time.fixedDeltaTime,
            _ => force,
        };
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static HashSet<(Collider, Collider)> contacts = new();

        internal static List<Collider> Colliders() =>
            Host.components.OfType<Collider>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) =>
            Raycast(ray.origin, ray.direction, out hit, maxDistance, DefaultRaycastLayers);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = default;
            direction = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (var c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                var (min, max) = c.Bounds();
                float near = 0, far = float.PositiveInfinity;
                for (int axis = 0; axis < 3 && near <= far; axis++)
                {
                    float o = Axis(origin, axis), d = Axis(direction, axis), lo = Axis(min, axis), hi = Axis(max, axis);
                    if (Math.Abs(d) < 1e-9f) { if (o < lo || o > hi) near = float.PositiveInfinity; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near > far || near <= 0 || near > best) continue; // a ray starting inside a box does not hit it
                best = near;
                found = true;
                hit = new RaycastHit { point = origin + direction * near, distance = near, collider = c };
            }
            return found;
        }

        static float Axis(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;

        static bool Overlap((Vector3 min, Vector3 max) a, (Vector3 min, Vector3 max) b) =>
            a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y && a.min.z < b.max.z && b.min.z < a.max.z;

        // gravity, velocity, resting on solid boxes, then trigger messages
        internal static void Step()
        {
            var colliders = Colliders();
            foreach (var body in Host.components.OfType<Rigidbody>().Where(b => b.gameObject.activeInHierarchy).ToList())
            {
                // Gravity applies to every active body here, with no useGravity or kinematic
                // switch as Unity has.
                body.velocity.y -= 9.81f * Time.fixedDeltaTime;
                body.transform.position += body.velocity * Time.fixedDeltaTime;
                foreach (var own in colliders.Where(c => !c.isTrigger && c.attachedRigidbody == body))
                    foreach (var other in colliders.Where(c => !c.isTrigger && c.attachedRigidbody != body))
                    {
                        var (a, b) = (own.Bounds(), other.Bounds());
                        if (!Overlap(a, b)) continue;
                        // A solid overlap is always resolved by lifting the body by the overlap
                        // depth: a bottom at 0.8 against a top at 1.0 lifts it by 0.2. Unity
                        // instead separates along the shortest direction and also blocks sideways
                        // motion.
                        body.transform.position += Vector3.up * (b.max.y - a.min.y);
                        if (body.velocity.y < 0) body.velocity.y = 0;
                    }
            }

            // Only trigger pairs are tracked, so solid contacts send no OnCollisionEnter, Stay or
            // Exit messages, unlike Unity.
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra || rb) && ra != rb && Overlap(a.Bounds(), b.Bounds())) now.Add((a, b));
                }
            foreach (var pair in now) Send(pair, contacts.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in contacts.Where(p => !now.Contains(p) && p.Item1 && p.Item2)) Send(pair, "OnTriggerExit");
            contacts = now;
        }

        static void Send((Collider a, Collider b) pair, string message)
        {
            foreach (var (self, other) in new[] { (pair.a, pair.b), (pair.b, pair.a) })
            {
                var body = self.attachedRigidbody;
                foreach (var target in new[] { self.gameObject, body ? body.gameObject : null }.Where(g => g).Distinct())
                    foreach (var c in target.components.ToArray()) Host.Send(c, message, other);
            }
        }

        internal static void Reset() => contacts.Clear();
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        public static Camera main =>
            Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");

        float HalfHeight => MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);
        static float Aspect => (float)Screen.width / Screen.height;

        public Ray ScreenPointToRay(Vector3 point)
        {
            float x = (point.x / Screen.width * 2 - 1) * HalfHeight * Aspect, y = (point.y / Screen.height * 2 - 1) * HalfHeight;
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1));
        }

        // z is the depth in front of the camera (negative behind it)
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((v.x / (v.z * HalfHeight * Aspect) + 1) / 2 * Screen.width, (v.y / (v.z * HalfHeight) + 1) / 2 * Screen.height, v.z);
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];

        public void GetVertices(List<Vector3> list)
        {
            list.Clear();
            list.AddRange(vertices);
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class MeshRenderer : Component { }

    public class Material : Object
    {
        readonly string[] textureNames;
        readonly Dictionary<string, Vector2> offsets = new();
        // the texture properties a shader would declare
        public Material(params string[] texturePropertyNames) => textureNames = texturePropertyNames;
        public string[] GetTexturePropertyNames() => (string[])textureNames.Clone();
        public void SetTextureOffset(string name, Vector2 offset) => offsets[name] = offset;
        public Vector2 GetTextureOffset(string name) => offsets.GetValueOrDefault(name);
    }

    public class Texture2D : Object
    {
        readonly Color[] pixels;
        public int width { get; }
        public int height { get; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        /// <summary>
        /// Coordinates outside the texture are clamped to the edge whatever the wrap mode, while
        /// Unity's default Repeat mode wraps them.
        /// </summary>
        int Index(int x, int y) => Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1);
        public void SetPixel(int x, int y, Color color) => pixels[Index(x, y)] = color;
        public Color GetPixel(int x, int y) => pixels[Index(x, y)];
    }

    public class Sprite : Object { }

    public static class Gizmos
    {
        public static Color color;
        /// <summary>
        /// This draws nothing in this stub, unlike Unity, which draws the sphere in the scene view.
        /// </summary>
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}

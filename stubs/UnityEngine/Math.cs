// Stand-in for the Unity engine (not Unity itself): vectors, rotations, colours, curves and Mathf.
// Rotation arithmetic is handed on to System.Numerics.
using System;
using System.Linq;
using N = System.Numerics;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => default;
        public static Vector2 up => new(0, 1);
        public static Vector2 operator *(float f, Vector2 v) => new(v.x * f, v.y * f);
        public static Vector2 operator *(Vector2 v, float f) => f * v;
    }

    [Serializable]
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => default;
        public static Vector3 one => new(1, 1, 1);
        public static Vector3 up => new(0, 1, 0);
        public static Vector3 down => new(0, -1, 0);
        public static Vector3 forward => new(0, 0, 1);
        public static Vector3 back => new(0, 0, -1);
        public static Vector3 left => new(-1, 0, 0);
        public static Vector3 right => new(1, 0, 0);

        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => MathF.Sqrt(sqrMagnitude);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float f) => new(a.x * f, a.y * f, a.z * f);
        public static Vector3 operator *(float f, Vector3 a) => a * f;
        public static Vector3 operator /(Vector3 a, float f) => new(a.x / f, a.y / f, a.z / f);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
        public override bool Equals(object o) => o is Vector3 v && x == v.x && y == v.y && z == v.z;
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp(t, 0, 1);
        public static Vector3 ClampMagnitude(Vector3 v, float max) => v.magnitude > max ? v.normalized * max : v;

        internal N.Vector3 Num => new(x, y, z);
        internal static Vector3 From(N.Vector3 v) => new(v.X, v.Y, v.Z);
    }

    [Serializable]
    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new(0, 0, 0, 1);
        // Unity's order: z, then x, then y, which is System.Numerics' yaw-pitch-roll
        public static Quaternion Euler(float x, float y, float z) =>
            From(N.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));
        public static Quaternion Euler(Vector3 angles) => Euler(angles.x, angles.y, angles.z);
        public static Quaternion Inverse(Quaternion q) => From(N.Quaternion.Inverse(q.Num));

        public static Quaternion LookRotation(Vector3 forward, Vector3 up)
        {
            Vector3 f = forward.normalized, r = Vector3.Cross(up, f).normalized;
            // A zero forward gives identity silently here; Unity also returns identity but logs
            // that the look rotation viewing vector is zero.
            if (f == Vector3.zero) return identity;
            if (r == Vector3.zero) r = Vector3.Cross(Vector3.forward, f).normalized;
            Vector3 u = Vector3.Cross(f, r);
            return From(N.Quaternion.CreateFromRotationMatrix(new N.Matrix4x4(r.x, r.y, r.z, 0, u.x, u.y, u.z, 0, f.x, f.y, f.z, 0, 0, 0, 0, 1)));
        }

        public Vector3 eulerAngles
        {
            get
            {
                float m12 = 2 * (y * z - w * x), m02 = 2 * (x * z + w * y), m22 = 1 - 2 * (x * x + y * y);
                float m10 = 2 * (x * y + w * z), m11 = 1 - 2 * (x * x + z * z);
                float ex = MathF.Asin(Math.Clamp(-m12, -1, 1)), ey = MathF.Atan2(m02, m22), ez = MathF.Atan2(m10, m11);
                static float Wrap(float rad) => (rad * Mathf.Rad2Deg % 360 + 360) % 360;
                return new Vector3(Wrap(ex), Wrap(ey), Wrap(ez));
            }
        }

        internal Quaternion Normalized()
        {
            var q = Num;
            return q.Length() < 1e-6f ? identity : From(N.Quaternion.Normalize(q));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => From(a.Num * b.Num);
        public static Vector3 operator *(Quaternion q, Vector3 v) => Vector3.From(N.Vector3.Transform(v.Num, q.Num));

        N.Quaternion Num => new(x, y, z, w);
        static Quaternion From(N.Quaternion q) => new(q.X, q.Y, q.Z, q.W);
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180, Rad2Deg = 180 / MathF.PI, Infinity = float.PositiveInfinity;
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Sqrt(float f) => MathF.Sqrt(f);
        public static float Atan2(float y, float x) => MathF.Atan2(y, x);
        public static int RoundToInt(float f) => (int)MathF.Round(f);

        // critically damped spring towards the nearest equivalent of the target angle
        public static float SmoothDampAngle(float current, float target, ref float velocity, float smoothTime)
        {
            float offset = ((target - current) % 360 + 540) % 360 - 180;
            float omega = 2 / Math.Max(0.0001f, smoothTime), dt = Time.deltaTime, decay = MathF.Exp(-omega * dt);
            float change = -offset, temp = (velocity + omega * change) * dt;
            velocity = (velocity - omega * temp) * decay;
            // Unlike Unity's SmoothDampAngle, there is no maximum speed and no guard against
            // overshooting the target, and the decay is an exact exponential instead of Unity's
            // polynomial approximation.
            return current + offset + (change + temp) * decay;
        }

        static readonly int[] permutation = Enumerable.Range(0, 256).OrderBy(i => (i * 7919 + 13) % 257).ToArray();

        // 2-D gradient noise: gradients at the lattice corners, blended with a quintic fade, mapped to 0..1
        public static float PerlinNoise(float x, float y)
        {
            int xi = (int)MathF.Floor(x), yi = (int)MathF.Floor(y);
            float fx = x - xi, fy = y - yi;
            float Corner(int cx, int cy)
            {
                int h = permutation[(permutation[(xi + cx) & 255] + yi + cy) & 255];
                float angle = h * (MathF.PI / 128), dx = fx - cx, dy = fy - cy;
                return MathF.Cos(angle) * dx + MathF.Sin(angle) * dy;
            }
            static float Fade(float t) => t * t * t * (t * (t * 6 - 15) + 10);
            float u = Fade(fx), v = Fade(fy);
            float c00 = Corner(0, 0), c01 = Corner(0, 1);
            float bottom = c00 + (Corner(1, 0) - c00) * u, top = c01 + (Corner(1, 1) - c01) * u;
            // The result is clamped to 0..1, unlike Unity, whose PerlinNoise can return values
            // slightly below 0 or above 1.
            return Clamp((bottom + (top - bottom) * v) * 0.7071f + 0.5f, 0, 1);
        }
    }

    [Serializable]
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new(1, 1, 1);
        public static Color cyan => new(0, 1, 1);
        public static Color magenta => new(1, 0, 1);
        public static Color green => new(0, 1, 0);
        public float grayscale => 0.299f * r + 0.587f * g + 0.114f * b;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) => this.keys = keys;

        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].time)
                    return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * (t - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
            return keys[^1].value;
        }
    }
}

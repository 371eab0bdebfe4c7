// A stand-in for the Unity engine's math types; the math is handed on to System.Numerics.
using System;
using SN = System.Numerics;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        // Equal within 1e-5, so vectors turned by quaternions still compare.
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object o) => o is Vector3 v && this == v;
        /// <summary>
        /// Every vector hashes to 0, so hashed collections put all vectors in one bucket; Unity
        /// hashes the components.
        /// </summary>
        public override int GetHashCode() => 0;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp(t, 0, 1);
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
        internal SN.Vector3 N => new SN.Vector3(x, y, z);
        internal static Vector3 From(SN.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        SN.Quaternion N => new SN.Quaternion(x, y, z, w);
        static Quaternion From(SN.Quaternion q) => new Quaternion { x = q.X, y = q.Y, z = q.Z, w = q.W };
        const float Rad = (float)(Math.PI / 180);

        public static Quaternion identity => From(SN.Quaternion.Identity);
        // Turns about z, then x, then y, as the engine does.
        public static Quaternion Euler(Vector3 e) => From(SN.Quaternion.CreateFromYawPitchRoll(e.y * Rad, e.x * Rad, e.z * Rad));
        public static Quaternion AngleAxis(float angle, Vector3 axis) => From(SN.Quaternion.CreateFromAxisAngle(SN.Vector3.Normalize(axis.N), angle * Rad));
        public static Quaternion Inverse(Quaternion q) => From(SN.Quaternion.Inverse(q.N));
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => From(SN.Quaternion.Lerp(a.N, b.N, Mathf.Clamp(t, 0, 1)));
        public static Quaternion LookRotation(Vector3 forward)
        {
            return Euler(new Vector3(-(float)Math.Asin(forward.y / forward.magnitude) / Rad, (float)Math.Atan2(forward.x, forward.z) / Rad, 0));
        }
        public static Quaternion operator *(Quaternion a, Quaternion b) => From(a.N * b.N);
        public static Vector3 operator *(Quaternion q, Vector3 v) => Vector3.From(SN.Vector3.Transform(v.N, q.N));

        // Angles in 0..360, read back from the turned axes in the order Euler takes them.
        public Vector3 eulerAngles
        {
            get
            {
                Vector3 f = this * new Vector3(0, 0, 1), r = this * new Vector3(1, 0, 0), u = this * Vector3.up;
                double pitch = Math.Asin(Math.Clamp(-f.y, -1, 1)), yaw, roll;
                if (Math.Abs(f.y) < 0.99999) { yaw = Math.Atan2(f.x, f.z); roll = Math.Atan2(r.y, u.y); }
                else { yaw = Math.Atan2(-r.z, r.x); roll = 0; }
                return new Vector3(Degrees(pitch), Degrees(yaw), Degrees(roll));
            }
        }
        static float Degrees(double radians) => (float)((radians / Rad % 360 + 360) % 360);
    }

    public static class Mathf
    {
        // Halves round to even.
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Round(float f) => (float)Math.Round(f);
        public static float Sign(float f) => f >= 0 ? 1 : -1;
        public static float Clamp(float v, float min, float max) => Math.Min(Math.Max(v, min), max);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int i) => Math.Abs(i);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color Lerp(Color x, Color y, float t)
        {
            t = Mathf.Clamp(t, 0, 1);
            return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
        }
    }

    public static class Random
    {
        /// <summary>
        /// A System.Random, so a seed repeats its sequence here, but the numbers differ from what
        /// Unity gives for the same seed.
        /// </summary>
        static System.Random random = new System.Random();
        // After InitState every draw repeats for the same seed.
        public static void InitState(int seed) { random = new System.Random(seed); }
        public static int Range(int min, int max) => min >= max ? min : random.Next(min, max);
        /// <summary>
        /// Always below 1 here; Unity's Random.value can also return 1.
        /// </summary>
        public static float value => (float)random.NextDouble();
    }
}

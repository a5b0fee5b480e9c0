/*
 * Stand-in for UnityEngine's math types (Vector2, Vector3, Quaternion, Mathf, Rect, Bounds): only
 * the members the scripts call, with Unity's conventions. Quaternion.Euler applies Z, then X,
 * then Y; System.Numerics does the quaternion products.
 */
using System;
using System.Globalization;
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static float Distance(Vector2 a, Vector2 b)
        {
            return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        }

        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }

        public override string ToString() { return Format.Of(x, y); }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 right { get { return new Vector3(1, 0, 0); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
        public static Vector3 back { get { return new Vector3(0, 0, -1); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return a * d; }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

        internal static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        internal static Vector3 Divide(Vector3 a, Vector3 b) { return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z); }

        public override string ToString() { return Format.Of(x, y, z); }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        public static Quaternion Euler(float x, float y, float z)
        {
            return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        }

        public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

        internal static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            return From(N.Quaternion.CreateFromAxisAngle(new N.Vector3(axis.x, axis.y, axis.z), angle * Mathf.Deg2Rad));
        }

        internal static Quaternion Inverse(Quaternion q) { return From(N.Quaternion.Inverse(q.To())); }

        public static Quaternion operator *(Quaternion a, Quaternion b) { return From(a.To() * b.To()); }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            N.Vector3 r = N.Vector3.Transform(new N.Vector3(v.x, v.y, v.z), q.To());
            return new Vector3(r.X, r.Y, r.Z);
        }

        /// <summary>Degrees in [0, 360), X taken from the Y/Z row as Unity's Z-X-Y order gives it.</summary>
        public Vector3 eulerAngles
        {
            get
            {
                double m12 = 2 * (y * z - w * x), m02 = 2 * (x * z + w * y), m22 = 1 - 2 * (x * x + y * y);
                double m10 = 2 * (x * y + w * z), m11 = 1 - 2 * (x * x + z * z);
                double m20 = 2 * (x * z - w * y), m00 = 1 - 2 * (y * y + z * z);
                double cosX = Math.Sqrt(m10 * m10 + m11 * m11), ex = Math.Atan2(-m12, cosX), ey, ez;
                if (cosX > 1e-4)
                {
                    ey = Math.Atan2(m02, m22);
                    ez = Math.Atan2(m10, m11);
                }
                else
                {
                    ey = Math.Atan2(-m20, m00);
                    ez = 0;
                }
                return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
            }
        }

        static float Degrees(double radians)
        {
            // The angle is rounded to three decimals before it is wrapped, which Unity does not
            // do, so 89.99998 comes out as 90.
            double d = Math.Round(radians * Mathf.Rad2Deg, 3) % 360;
            return (float)((d < 0 ? d + 360 : d) + 0.0);
        }

        N.Quaternion To() { return new N.Quaternion(x, y, z, w); }
        static Quaternion From(N.Quaternion q) { return new Quaternion(q.X, q.Y, q.Z, q.W); }

        public override string ToString() { return Format.Of(x, y, z, w); }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x; this.y = y; this.width = width; this.height = height;
        }
    }

    public struct Bounds
    {
        public Vector3 center, size;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180);
        public const float Rad2Deg = (float)(180 / Math.PI);

        public static float Tan(float f) { return (float)Math.Tan(f); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Min(float a, float b) { return Math.Min(a, b); }

        public static float Max(params float[] values)
        {
            float max = values.Length > 0 ? values[0] : 0;
            foreach (float v in values) max = Math.Max(max, v);
            return max;
        }
    }

    /// <summary>Unity prints vectors with one decimal: (0.4, 1.0, 0.2).</summary>
    static class Format
    {
        internal static string Of(params float[] values)
        {
            string[] parts = Array.ConvertAll(values, v => v.ToString("F1", CultureInfo.InvariantCulture));
            return "(" + string.Join(", ", parts) + ")";
        }
    }
}

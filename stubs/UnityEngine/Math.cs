// Unity 引擎的替身：向量、四元数、矩阵（左手坐标系，运算交给 System.Numerics）
using System;
using N = System.Numerics;

namespace UnityEngine {
    public struct Vector2 {
        public float x;
        public float y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 1e-5f ? 1 / magnitude * this : new Vector2(0, 0);

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(float d, Vector2 a) => new Vector2(d * a.x, d * a.y);

        public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
    }

    public struct Vector3 {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        internal Vector3(N.Vector3 v) : this(v.X, v.Y, v.Z) { }
        internal N.Vector3 n => new N.Vector3(x, y, z);

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public float magnitude => n.Length();
        public Vector3 normalized => magnitude > 1e-5f ? new Vector3(n / magnitude) : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.n + b.n);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.n - b.n);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.n);
        public static Vector3 operator *(float d, Vector3 a) => new Vector3(d * a.n);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(d * a.n);
        // 与 Unity 相同：足够接近即相等
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).n.LengthSquared() < 9.99999944E-11f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object other) => other is Vector3 v && n.Equals(v.n);
        public override int GetHashCode() => n.GetHashCode();

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

        public static float Dot(Vector3 a, Vector3 b) => N.Vector3.Dot(a.n, b.n);
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(N.Vector3.Cross(a.n, b.n));

        public static Vector3 Project(Vector3 vector, Vector3 onNormal) {
            float sqrMag = Dot(onNormal, onNormal);
            return sqrMag < float.Epsilon ? zero : Dot(vector, onNormal) / sqrMag * onNormal;
        }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta) {
            Vector3 toTarget = target - current;
            float distance = toTarget.magnitude;
            if (distance <= maxDistanceDelta || distance == 0) return target;
            return current + maxDistanceDelta / distance * toTarget;
        }
    }

    public struct Vector3Int {
        public int x;
        public int y;
        public int z;

        public Vector3Int(int x, int y, int z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3Int zero => new Vector3Int(0, 0, 0);
        public static Vector3Int right => new Vector3Int(1, 0, 0);
        public static Vector3Int left => new Vector3Int(-1, 0, 0);
        public static Vector3Int up => new Vector3Int(0, 1, 0);
        public static Vector3Int down => new Vector3Int(0, -1, 0);
        public static Vector3Int forward => new Vector3Int(0, 0, 1);
        public static Vector3Int back => new Vector3Int(0, 0, -1);

        public static Vector3Int operator +(Vector3Int a, Vector3Int b) => new Vector3Int(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3Int operator -(Vector3Int a, Vector3Int b) => new Vector3Int(a.x - b.x, a.y - b.y, a.z - b.z);
        public static bool operator ==(Vector3Int a, Vector3Int b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public static bool operator !=(Vector3Int a, Vector3Int b) => !(a == b);
        public override bool Equals(object other) => other is Vector3Int v && this == v;
        public override int GetHashCode() => (x * 31 + y) * 31 + z;
        public override string ToString() => $"({x}, {y}, {z})";

        public static implicit operator Vector3(Vector3Int v) => new Vector3(v.x, v.y, v.z);

        public static Vector3Int RoundToInt(Vector3 v) =>
            new Vector3Int((int)Math.Round(v.x), (int)Math.Round(v.y), (int)Math.Round(v.z));
    }

    public struct Quaternion {
        internal N.Quaternion q;

        internal Quaternion(N.Quaternion q) {
            this.q = q;
        }

        public static Quaternion identity => new Quaternion(N.Quaternion.Identity);

        // 先绕 Z 轴，再绕 X 轴，最后绕 Y 轴
        public static Quaternion Euler(float x, float y, float z) =>
            new Quaternion(N.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));

        /// <summary>
        /// Unity's AngleAxis is public; here it is internal, so code outside this assembly cannot
        /// call it.
        /// </summary>
        internal static Quaternion AngleAxis(float angle, Vector3 axis) =>
            new Quaternion(N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis.n), angle * Mathf.Deg2Rad));

        // a * b：先转 b 再转 a
        internal static Quaternion Multiply(Quaternion a, Quaternion b) => new Quaternion(a.q * b.q);
        /// <summary>
        /// Unity gives this as the public static Quaternion.Inverse; here it is an internal
        /// property.
        /// </summary>
        internal Quaternion inverse => new Quaternion(N.Quaternion.Inverse(q));
        /// <summary>
        /// Unity rotates a vector through the public operator * (Quaternion, Vector3), which this
        /// stub lacks; this internal method does that rotation instead.
        /// </summary>
        internal Vector3 Rotate(Vector3 v) => new Vector3(N.Vector3.Transform(v.n, q));

        // 由旋转矩阵 Ry * Rx * Rz 反求欧拉角，范围 [0, 360)
        internal Vector3 eulerAngles {
            // Unity's eulerAngles is public and can also be set; this one is internal and
            // read-only.
            get {
                float m02 = 2 * (q.X * q.Z + q.W * q.Y), m12 = 2 * (q.Y * q.Z - q.W * q.X);
                float m22 = 1 - 2 * (q.X * q.X + q.Y * q.Y), m10 = 2 * (q.X * q.Y + q.W * q.Z);
                float m11 = 1 - 2 * (q.X * q.X + q.Z * q.Z);
                return new Vector3(Degrees(Math.Asin(Mathf.Clamp(-m12, -1, 1))), Degrees(Math.Atan2(m02, m22)), Degrees(Math.Atan2(m10, m11)));
            }
        }

        static float Degrees(double radians) => (float)((radians / Mathf.Deg2Rad % 360 + 360) % 360);
    }

    // Unity 约定为列向量，A * B 先作用 B；System.Numerics 为行向量，这里存其转置
    public struct Matrix4x4 {
        /// <summary>
        /// Unity's Matrix4x4 exposes public m00 to m33 fields and methods such as MultiplyPoint;
        /// this stub keeps only TRS and the product, with its data internal.
        /// </summary>
        internal N.Matrix4x4 m;

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) => new Matrix4x4 {
            m = N.Matrix4x4.CreateScale(s.n) * N.Matrix4x4.CreateFromQuaternion(q.q) * N.Matrix4x4.CreateTranslation(pos.n)
        };

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) => new Matrix4x4 { m = b.m * a.m };
    }

    public static class Mathf {
        internal const float Deg2Rad = (float)(Math.PI / 180);

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    }
}

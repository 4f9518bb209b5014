// Stands in for Unity's UnityEngine.Matrix4x4.
using System;
using System.Globalization;

namespace UnityEngine
{
    // mRC is row R, column C; the [int] indexer is column-major (row + column * 4), as Unity.
    public struct Matrix4x4 : IEquatable<Matrix4x4>
    {
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

        public float this[int row, int column]
        {
            get { return this[row + column * 4]; }
            set { this[row + column * 4] = value; }
        }

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
                    case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
                    case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
                    case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
                    case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
                    case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
                    case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
        }

        public static Matrix4x4 identity
        {
            get { Matrix4x4 m = new Matrix4x4(); m.m00 = 1f; m.m11 = 1f; m.m22 = 1f; m.m33 = 1f; return m; }
        }

        // Translation * rotation * scale.
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            float x = q.x, y = q.y, z = q.z, w = q.w;
            Matrix4x4 m = new Matrix4x4();
            m.m00 = (1f - 2f * (y * y + z * z)) * s.x;
            m.m10 = 2f * (x * y + w * z) * s.x;
            m.m20 = 2f * (x * z - w * y) * s.x;
            m.m01 = 2f * (x * y - w * z) * s.y;
            m.m11 = (1f - 2f * (x * x + z * z)) * s.y;
            m.m21 = 2f * (y * z + w * x) * s.y;
            m.m02 = 2f * (x * z + w * y) * s.z;
            m.m12 = 2f * (y * z - w * x) * s.z;
            m.m22 = (1f - 2f * (x * x + y * y)) * s.z;
            m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z; m.m33 = 1f;
            return m;
        }

        // OpenGL-style projections, as Unity's.
        // The zero matrix when not invertible, as Unity.
        public Matrix4x4 inverse
        {
            get
            {
                float[] a = new float[16], inv = new float[16];
                for (int i = 0; i < 16; i++) { a[i] = this[i]; inv[i] = i % 5 == 0 ? 1f : 0f; }
                // Gauss-Jordan with partial pivoting; a[r + c * 4].
                for (int c = 0; c < 4; c++)
                {
                    int p = c;
                    for (int r = c + 1; r < 4; r++)
                        if (Math.Abs(a[r + c * 4]) > Math.Abs(a[p + c * 4])) p = r;
                    if (Math.Abs(a[p + c * 4]) < 1e-30f)
                        return new Matrix4x4();
                    if (p != c)
                        for (int k = 0; k < 4; k++)
                        {
                            float t = a[c + k * 4]; a[c + k * 4] = a[p + k * 4]; a[p + k * 4] = t;
                            t = inv[c + k * 4]; inv[c + k * 4] = inv[p + k * 4]; inv[p + k * 4] = t;
                        }
                    float d = a[c + c * 4];
                    for (int k = 0; k < 4; k++) { a[c + k * 4] /= d; inv[c + k * 4] /= d; }
                    for (int r = 0; r < 4; r++)
                    {
                        if (r == c) continue;
                        float f = a[r + c * 4];
                        if (f == 0f) continue;
                        for (int k = 0; k < 4; k++) { a[r + k * 4] -= f * a[c + k * 4]; inv[r + k * 4] -= f * inv[c + k * 4]; }
                    }
                }
                Matrix4x4 m = new Matrix4x4();
                for (int i = 0; i < 16; i++) m[i] = inv[i];
                return m;
            }
        }

        // With the perspective divide.
        public Vector3 MultiplyPoint(Vector3 point)
        {
            float x = m00 * point.x + m01 * point.y + m02 * point.z + m03;
            float y = m10 * point.x + m11 * point.y + m12 * point.z + m13;
            float z = m20 * point.x + m21 * point.y + m22 * point.z + m23;
            float w = 1f / (m30 * point.x + m31 * point.y + m32 * point.z + m33);
            return new Vector3(x * w, y * w, z * w);
        }

        public Vector3 MultiplyVector(Vector3 vector)
        {
            return new Vector3(
                m00 * vector.x + m01 * vector.y + m02 * vector.z,
                m10 * vector.x + m11 * vector.y + m12 * vector.z,
                m20 * vector.x + m21 * vector.y + m22 * vector.z);
        }

        public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
        {
            Matrix4x4 m = new Matrix4x4();
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    m[r, c] = lhs[r, 0] * rhs[0, c] + lhs[r, 1] * rhs[1, c] + lhs[r, 2] * rhs[2, c] + lhs[r, 3] * rhs[3, c];
            return m;
        }

        public static Vector4 operator *(Matrix4x4 lhs, Vector4 v)
        {
            return new Vector4(
                lhs.m00 * v.x + lhs.m01 * v.y + lhs.m02 * v.z + lhs.m03 * v.w,
                lhs.m10 * v.x + lhs.m11 * v.y + lhs.m12 * v.z + lhs.m13 * v.w,
                lhs.m20 * v.x + lhs.m21 * v.y + lhs.m22 * v.z + lhs.m23 * v.w,
                lhs.m30 * v.x + lhs.m31 * v.y + lhs.m32 * v.z + lhs.m33 * v.w);
        }

        /// <summary>
        /// Unity also defines the == and != operators on Matrix4x4; this stub has neither, so two
        /// matrices compare only through Equals, which checks all 16 elements exactly.
        /// </summary>
        public bool Equals(Matrix4x4 other)
        {
            for (int i = 0; i < 16; i++)
                if (!this[i].Equals(other[i])) return false;
            return true;
        }

        public override bool Equals(object other) { return other is Matrix4x4 && Equals((Matrix4x4)other); }

        public override int GetHashCode()
        {
            int h = 0;
            for (int i = 0; i < 16; i++) h = h * 31 + this[i].GetHashCode();
            return h;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture,
                "{0:F5}\t{1:F5}\t{2:F5}\t{3:F5}\n{4:F5}\t{5:F5}\t{6:F5}\t{7:F5}\n{8:F5}\t{9:F5}\t{10:F5}\t{11:F5}\n{12:F5}\t{13:F5}\t{14:F5}\t{15:F5}\n",
                m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33);
        }
    }
}

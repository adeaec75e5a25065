// Stand-in for UnityEngine's Quaternion: a unit rotation with Unity's Euler angle order (z, then x, then y).
using System;

namespace UnityEngine
{
    public struct Quaternion
    {
        private const float Deg2Rad = (float)(Math.PI / 180.0);
        private const float Rad2Deg = (float)(180.0 / Math.PI);

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity
        {
            get { return new Quaternion(0f, 0f, 0f, 1f); }
        }

        public static Quaternion Euler(float x, float y, float z)
        {
            Quaternion qx = new Quaternion((float)Math.Sin(x * Deg2Rad * 0.5f), 0f, 0f, (float)Math.Cos(x * Deg2Rad * 0.5f));
            Quaternion qy = new Quaternion(0f, (float)Math.Sin(y * Deg2Rad * 0.5f), 0f, (float)Math.Cos(y * Deg2Rad * 0.5f));
            Quaternion qz = new Quaternion(0f, 0f, (float)Math.Sin(z * Deg2Rad * 0.5f), (float)Math.Cos(z * Deg2Rad * 0.5f));
            return qy * qx * qz;
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        public Vector3 eulerAngles
        {
            get
            {
                float m12 = 2f * (y * z - w * x);
                float ex, ey, ez;
                if (Math.Abs(m12) > 0.99999f)
                {
                    ex = (float)Math.Asin(Math.Max(-1f, Math.Min(1f, -m12))) * Rad2Deg;
                    float m00 = 1f - 2f * (y * y + z * z);
                    float m20 = 2f * (x * z - w * y);
                    ey = (float)Math.Atan2(-m20, m00) * Rad2Deg;
                    ez = 0f;
                }
                else
                {
                    ex = (float)Math.Asin(-m12) * Rad2Deg;
                    ey = (float)Math.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y)) * Rad2Deg;
                    ez = (float)Math.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z)) * Rad2Deg;
                }
                return new Vector3(Wrap(ex), Wrap(ey), Wrap(ez));
            }
        }

        private static float Wrap(float angle)
        {
            angle = angle % 360f + 0f;
            if (angle < 0f)
            {
                angle += 360f;
            }
            return angle >= 360f ? 0f : angle;
        }

        internal static Quaternion Inverse(Quaternion q)
        {
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }

        internal static Quaternion LookRotation(Vector3 forward)
        {
            // A zero forward vector gives the identity rotation here without any message, whereas
            // Unity also logs that the look rotation viewing vector is zero.
            Vector3 f = forward.normalized;
            float pitch = (float)Math.Asin(Math.Max(-1f, Math.Min(1f, -f.y))) * Rad2Deg;
            float yaw = (float)Math.Atan2(f.x, f.z) * Rad2Deg;
            return Euler(pitch, yaw, 0f);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            float tx = 2f * (q.y * v.z - q.z * v.y);
            float ty = 2f * (q.z * v.x - q.x * v.z);
            float tz = 2f * (q.x * v.y - q.y * v.x);
            return new Vector3(
                v.x + q.w * tx + q.y * tz - q.z * ty,
                v.y + q.w * ty + q.z * tx - q.x * tz,
                v.z + q.w * tz + q.x * ty - q.y * tx);
        }
    }
}

// Stand-in helper (no Unity counterpart): a transform's world pose (position, rotation, product of local
// scales) with the point/direction conversions the colliders and the camera need.
using System;

namespace UnityEngine
{
    internal struct Pose3
    {
        public Vector3 p; public Quaternion q; public Vector3 s;

        /// <summary>
        /// Unlike the engine's full transform matrix, the pose cannot hold the skew that a
        /// non-uniformly scaled parent gives a rotated child, because the scale is just the
        /// per-axis product of local scales up the parent chain.
        /// </summary>
        public static Pose3 Of(Transform t)
        {
            var r = new Pose3 { p = t.position, q = t.rotation, s = new Vector3(1, 1, 1) };
            for (Transform c = t; c != null; c = c.parent)
            {
                Vector3 l = c.localScale;
                r.s = new Vector3(r.s.x * l.x, r.s.y * l.y, r.s.z * l.z);
            }
            return r;
        }

        public static Vector3 Rotate(float qx, float qy, float qz, float qw, Vector3 v)
        {
            // v + 2w(q x v) + 2 q x (q x v)
            float cx = qy * v.z - qz * v.y, cy = qz * v.x - qx * v.z, cz = qx * v.y - qy * v.x;
            float dx = qy * cz - qz * cy, dy = qz * cx - qx * cz, dz = qx * cy - qy * cx;
            return new Vector3(v.x + 2 * (qw * cx + dx), v.y + 2 * (qw * cy + dy), v.z + 2 * (qw * cz + dz));
        }

        public Vector3 Rot(Vector3 v) => Rotate(q.x, q.y, q.z, q.w, v);
        public Vector3 InvRot(Vector3 v) => Rotate(-q.x, -q.y, -q.z, q.w, v);
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Vector3 ToWorld(Vector3 l) => p + Rot(new Vector3(l.x * s.x, l.y * s.y, l.z * s.z));
        public Vector3 ToLocal(Vector3 w) { Vector3 v = InvRot(w - p); return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z)); }
        public Vector3 DirToLocal(Vector3 d) { Vector3 v = InvRot(d); return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z)); }
        public Vector3 NormalToWorld(Vector3 n) => Norm(Rot(new Vector3(Div(n.x, s.x), Div(n.y, s.y), Div(n.z, s.z))));
        public float MaxScale => Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));

        public static Vector3 Norm(Vector3 v)
        {
            float m = (float)Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
            return m > 1e-12f ? new Vector3(v.x / m, v.y / m, v.z / m) : new Vector3(0, 0, 0);
        }
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
        public static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));

        /// <summary>World AABB of the local box (center, size) under this pose.</summary>
        public Bounds BoxBounds(Vector3 c, Vector3 size)
        {
            Vector3 h = size * 0.5f, lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), hi = lo * -1f;
            for (int i = 0; i < 8; i++)
            {
                Vector3 w = ToWorld(c + new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z));
                lo = Min(lo, w); hi = Max(hi, w);
            }
            return new Bounds((lo + hi) * 0.5f, hi - lo);
        }

        /// <summary>Ray (world origin o, unit direction d) against the local box; t is the world distance.
        /// A ray that starts inside the box does not hit it.</summary>
        public bool RayBox(Vector3 c, Vector3 size, Vector3 o, Vector3 d, out float t, out Vector3 normal)
        {
            Vector3 lo = ToLocal(o) - c, ld = DirToLocal(d);
            float[] po = { lo.x, lo.y, lo.z }, pd = { ld.x, ld.y, ld.z }, h = { Math.Abs(size.x) / 2, Math.Abs(size.y) / 2, Math.Abs(size.z) / 2 };
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; int axis = -1; float sign = 0;
            t = 0; normal = new Vector3(0, 0, 0);
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(pd[i]) < 1e-12f) { if (Math.Abs(po[i]) > h[i]) return false; continue; }
                float t1 = (-h[i] - po[i]) / pd[i], t2 = (h[i] - po[i]) / pd[i];
                float enter = Math.Min(t1, t2), exit = Math.Max(t1, t2);
                if (enter > tmin) { tmin = enter; axis = i; sign = pd[i] > 0 ? -1 : 1; }
                tmax = Math.Min(tmax, exit);
            }
            if (axis < 0 || tmax < tmin || tmin < 0) return false;
            t = tmin;
            normal = NormalToWorld(new Vector3(axis == 0 ? sign : 0, axis == 1 ? sign : 0, axis == 2 ? sign : 0));
            return true;
        }

        public Vector3 ClosestOnBox(Vector3 c, Vector3 size, Vector3 w)
        {
            Vector3 l = ToLocal(w) - c, h = new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)) * 0.5f;
            return ToWorld(c + new Vector3(Math.Clamp(l.x, -h.x, h.x), Math.Clamp(l.y, -h.y, h.y), Math.Clamp(l.z, -h.z, h.z)));
        }

        /// <summary>Ray against a world sphere; no hit when the origin is inside.</summary>
        public static bool RaySphere(Vector3 c, float r, Vector3 o, Vector3 d, out float t)
        {
            Vector3 m = o - c; t = 0;
            float b = Dot(m, d), cc = Dot(m, m) - r * r;
            if (cc <= 0) return false;
            float disc = b * b - cc;
            if (disc < 0) return false;
            t = -b - (float)Math.Sqrt(disc);
            return t >= 0;
        }

        public static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a; float len2 = Dot(ab, ab);
            if (len2 < 1e-12f) return a;
            return a + ab * Math.Clamp(Dot(p - a, ab) / len2, 0f, 1f);
        }
    }
}

// Stand-in for UnityEngine.Collider: the base of the shapes Physics casts against; every collider made
// registers itself so Physics can query and pair them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        internal static readonly List<Collider> all = new List<Collider>();

        public bool enabled = true;
        public bool isTrigger;

        protected Collider() { all.Add(this); }

        /// <summary>The Rigidbody on this object or the nearest parent, as the engine attaches it.</summary>
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        /// <summary>World-space axis-aligned box round the shape.</summary>
        public Bounds bounds => WorldBounds(Pose3.Of(transform));

        /// <summary>Casts against this collider alone (any layer).</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!Live) return false;
            Vector3 d = Pose3.Norm(ray.direction);
            if (!Intersect(Pose3.Of(transform), ray.origin, d, out float t, out Vector3 n) || t > maxDistance) return false;
            hitInfo = new RaycastHit { collider = this, distance = t, point = ray.origin + d * t, normal = n };
            return true;
        }

        /// <summary>Enabled, not destroyed, on an active object of the scene (a prefab asset is not in the world).</summary>
        internal bool Live => this != null && enabled && gameObject != null && !gameObject.isAsset && gameObject.activeInHierarchy;

        internal abstract bool Intersect(Pose3 pose, Vector3 o, Vector3 d, out float t, out Vector3 normal);
        internal abstract Vector3 Closest(Pose3 pose, Vector3 p);
        internal abstract Bounds WorldBounds(Pose3 pose);
        /// <summary>Round shapes give their core segment (a point for a sphere) and radius; others null.</summary>
        internal virtual bool Round(Pose3 pose, out Vector3 a, out Vector3 b, out float r) { a = b = default; r = 0; return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        internal override bool Intersect(Pose3 pose, Vector3 o, Vector3 d, out float t, out Vector3 n) => pose.RayBox(center, size, o, d, out t, out n);
        internal override Vector3 Closest(Pose3 pose, Vector3 p) => pose.ClosestOnBox(center, size, p);
        internal override Bounds WorldBounds(Pose3 pose) => pose.BoxBounds(center, size);
    }

    /// <summary>Stand-in for UnityEngine.MeshCollider: the box of its MeshFilter's mesh bounds (unit box without a mesh).</summary>
    public class MeshCollider : Collider
    {
        /// <summary>
        /// Unlike Unity's MeshCollider, which keeps its own sharedMesh and tests the mesh's
        /// triangles, this reads the MeshFilter's mesh on every call and uses only its bounds box.
        /// Swapping the filter's mesh therefore changes the shape at once, and rays through the
        /// empty corners of that box still hit.
        /// </summary>
        Bounds Local()
        {
            MeshFilter mf = GetComponent<MeshFilter>();
            Mesh m = mf != null ? mf.sharedMesh : null;
            // With no MeshFilter or no mesh, the stub still collides as a unit box around the
            // local origin, whereas a Unity MeshCollider without a mesh hits nothing.
            return m != null ? m.bounds : new Bounds(new Vector3(0, 0, 0), new Vector3(1, 1, 1));
        }
        internal override bool Intersect(Pose3 pose, Vector3 o, Vector3 d, out float t, out Vector3 n) { Bounds b = Local(); return pose.RayBox(b.center, b.size, o, d, out t, out n); }
        internal override Vector3 Closest(Pose3 pose, Vector3 p) { Bounds b = Local(); return pose.ClosestOnBox(b.center, b.size, p); }
        internal override Bounds WorldBounds(Pose3 pose) { Bounds b = Local(); return pose.BoxBounds(b.center, b.size); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override bool Round(Pose3 pose, out Vector3 a, out Vector3 b, out float r)
        {
            a = b = pose.ToWorld(center); r = radius * pose.MaxScale; return true;
        }
        internal override bool Intersect(Pose3 pose, Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            Round(pose, out Vector3 c, out _, out float r);
            n = default;
            if (!Pose3.RaySphere(c, r, o, d, out t)) return false;
            n = Pose3.Norm(o + d * t - c);
            return true;
        }
        internal override Vector3 Closest(Pose3 pose, Vector3 p)
        {
            Round(pose, out Vector3 c, out _, out float r);
            Vector3 v = p - c;
            return Pose3.Dot(v, v) <= r * r ? p : c + Pose3.Norm(v) * r;
        }
        internal override Bounds WorldBounds(Pose3 pose)
        {
            Round(pose, out Vector3 c, out _, out float r);
            return new Bounds(c, new Vector3(2 * r, 2 * r, 2 * r));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        /// <summary>Axis of the capsule in local space: 0 = X, 1 = Y, 2 = Z.</summary>
        public int direction = 1;

        internal override bool Round(Pose3 pose, out Vector3 a, out Vector3 b, out float r)
        {
            float sx = Math.Abs(pose.s.x), sy = Math.Abs(pose.s.y), sz = Math.Abs(pose.s.z);
            Vector3 axis = direction == 0 ? new Vector3(1, 0, 0) : direction == 2 ? new Vector3(0, 0, 1) : new Vector3(0, 1, 0);
            float along = direction == 0 ? sx : direction == 2 ? sz : sy;
            float across = direction == 0 ? Math.Max(sy, sz) : direction == 2 ? Math.Max(sx, sy) : Math.Max(sx, sz);
            r = radius * across;
            float half = Math.Max(0f, height * along / 2f - r);
            Vector3 c = pose.ToWorld(center), w = pose.Rot(axis);
            a = c - w * half; b = c + w * half;
            return true;
        }
        internal override bool Intersect(Pose3 pose, Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            Round(pose, out Vector3 a, out Vector3 b, out float r);
            t = float.PositiveInfinity; n = default;
            Vector3 q = Pose3.ClosestOnSegment(a, b, o);
            if (Pose3.Dot(o - q, o - q) <= r * r) return false;
            if (Pose3.RaySphere(a, r, o, d, out float ta) && ta < t) t = ta;
            if (Pose3.RaySphere(b, r, o, d, out float tb) && tb < t) t = tb;
            Vector3 ab = b - a; float len = (float)Math.Sqrt(Pose3.Dot(ab, ab));
            if (len > 1e-6f)
            {
                Vector3 ax = ab * (1f / len), m = o - a;
                Vector3 dp = d - ax * Pose3.Dot(d, ax), mp = m - ax * Pose3.Dot(m, ax);
                float qa = Pose3.Dot(dp, dp), qb = Pose3.Dot(mp, dp), qc = Pose3.Dot(mp, mp) - r * r, disc = qb * qb - qa * qc;
                if (qa > 1e-12f && disc >= 0)
                {
                    float tc = (-qb - (float)Math.Sqrt(disc)) / qa, s = Pose3.Dot(m + d * tc, ax);
                    if (tc >= 0 && s >= 0 && s <= len && tc < t) t = tc;
                }
            }
            if (float.IsPositiveInfinity(t)) return false;
            Vector3 p = o + d * t;
            n = Pose3.Norm(p - Pose3.ClosestOnSegment(a, b, p));
            return true;
        }
        internal override Vector3 Closest(Pose3 pose, Vector3 p)
        {
            Round(pose, out Vector3 a, out Vector3 b, out float r);
            Vector3 q = Pose3.ClosestOnSegment(a, b, p), v = p - q;
            return Pose3.Dot(v, v) <= r * r ? p : q + Pose3.Norm(v) * r;
        }
        internal override Bounds WorldBounds(Pose3 pose)
        {
            Round(pose, out Vector3 a, out Vector3 b, out float r);
            Vector3 e = new Vector3(r, r, r), lo = Pose3.Min(a, b) - e, hi = Pose3.Max(a, b) + e;
            return new Bounds((lo + hi) * 0.5f, hi - lo);
        }
    }
}

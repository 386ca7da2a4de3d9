// Stand-in for UnityEngine.Terrain and UnityEngine.TerrainCollider: a height field over a rectangle of the
// XZ plane starting at the terrain's position. The host sets its size and either a flat height or a height
// function (world x, world z -> height above the terrain's position).
using System;

namespace UnityEngine
{
    public class Terrain : Behaviour
    {
        public Vector3 size = new Vector3(1000, 600, 1000);
        public float flatHeight;
        public Func<float, float, float> heightFunction;

        /// <summary>The first enabled terrain on an active object.</summary>
        public static Terrain activeTerrain
        {
            get
            {
                foreach (Terrain t in Object.FindObjectsOfType<Terrain>())
                    if (t != null && t.isActiveAndEnabled) return t;
                return null;
            }
        }

        public Vector3 GetPosition() => transform.position;

        /// <summary>Height of the ground under worldPosition (clamped into the terrain), relative to the terrain.</summary>
        public float SampleHeight(Vector3 worldPosition) => HeightAt(GetPosition(), worldPosition.x, worldPosition.z);

        internal float HeightAt(Vector3 origin, float x, float z)
        {
            x = Math.Clamp(x, origin.x, origin.x + size.x);
            z = Math.Clamp(z, origin.z, origin.z + size.z);
            return heightFunction != null ? heightFunction(x, z) : flatHeight;
        }
    }

    public class TerrainCollider : Collider
    {
        Terrain T => GetComponent<Terrain>();

        internal override bool Intersect(Pose3 pose, Vector3 o, Vector3 d, out float t, out Vector3 normal)
        {
            t = 0; normal = new Vector3(0, 1, 0);
            Terrain ter = T;
            if (ter == null) return false;
            Vector3 p0 = pose.p, sz = ter.size;
            // Clip the ray to the terrain's XZ rectangle.
            float t0 = 0, t1 = 1e6f;
            if (!Clip(o.x, d.x, p0.x, p0.x + sz.x, ref t0, ref t1) || !Clip(o.z, d.z, p0.z, p0.z + sz.z, ref t0, ref t1)) return false;
            Func<float, float> f = s => o.y + d.y * s - (p0.y + ter.HeightAt(p0, o.x + d.x * s, o.z + d.z * s));
            if (f(t0) <= 0) return false; // starts under the ground
            // The ray is marched in steps of at least 0.25 units, and the first step that ends
            // below ground is bisected 30 times. Unity instead intersects the heightmap's
            // triangles, so a rise narrower than a step can be hit there and passed over here.
            float step = Math.Max(0.25f, (t1 - t0) / 4000f), prev = t0;
            for (float s = t0 + step; ; s += step)
            {
                if (s > t1) s = t1;
                if (f(s) <= 0)
                {
                    float lo = prev, hi = s;
                    for (int i = 0; i < 30; i++) { float mid = (lo + hi) / 2; if (f(mid) > 0) lo = mid; else hi = mid; }
                    t = hi;
                    float x = o.x + d.x * t, z = o.z + d.z * t, e = 0.1f;
                    float hx = ter.HeightAt(p0, x + e, z) - ter.HeightAt(p0, x - e, z), hz = ter.HeightAt(p0, x, z + e) - ter.HeightAt(p0, x, z - e);
                    // The normal comes from central height differences 0.1 units apart, where
                    // Unity's hit reports the normal of the triangle struck.
                    normal = Pose3.Norm(new Vector3(-hx, 2 * e, -hz));
                    return true;
                }
                if (s >= t1) return false;
                prev = s;
            }
        }

        static bool Clip(float o, float d, float lo, float hi, ref float t0, ref float t1)
        {
            if (Math.Abs(d) < 1e-12f) return o >= lo && o <= hi;
            float a = (lo - o) / d, b = (hi - o) / d;
            t0 = Math.Max(t0, Math.Min(a, b)); t1 = Math.Min(t1, Math.Max(a, b));
            return t0 <= t1;
        }

        internal override Vector3 Closest(Pose3 pose, Vector3 p)
        {
            Terrain ter = T;
            if (ter == null) return pose.p;
            Vector3 p0 = pose.p;
            float x = Math.Clamp(p.x, p0.x, p0.x + ter.size.x), z = Math.Clamp(p.z, p0.z, p0.z + ter.size.z);
            float y = p0.y + ter.HeightAt(p0, x, z);
            return (x == p.x && z == p.z && p.y <= y) ? p : new Vector3(x, y, z);
        }

        internal override Bounds WorldBounds(Pose3 pose)
        {
            Terrain ter = T;
            Vector3 sz = ter != null ? ter.size : new Vector3(0, 0, 0);
            float flat = ter != null ? ter.flatHeight : 0;
            Vector3 lo = pose.p + new Vector3(0, Math.Min(0, flat), 0), hi = pose.p + new Vector3(sz.x, Math.Max(sz.y, flat), sz.z);
            return new Bounds((lo + hi) * 0.5f, hi - lo);
        }
    }
}

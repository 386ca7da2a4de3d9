// Stand-in for UnityEngine.Physics: ray and sphere queries against the enabled colliders on active objects
// (box, sphere, capsule, mesh bounds, terrain height) honouring layer masks, and the per-frame trigger and
// collision messages for overlapping colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = -1;

        static bool InMask(Collider c, int mask) => (mask & (1 << c.gameObject.layer)) != 0;

        /// <summary>Live colliders in the mask.</summary>
        static List<Collider> Candidates(int mask)
        {
            // Trigger colliders are always candidates here, so every query in this class can hit
            // them; the engine lets each query skip triggers through a trigger-interaction
            // argument or its global queries-hit-triggers setting.
            var list = new List<Collider>();
            foreach (Collider c in Collider.all)
                if (c.Live && InMask(c, mask)) list.Add(c);
            return list;
        }

        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, bool firstOnly)
        {
            var hits = new List<RaycastHit>();
            Vector3 d = Pose3.Norm(direction);
            if (Pose3.Dot(d, d) == 0) return hits;
            foreach (Collider c in Candidates(layerMask))
            {
                if (!c.Intersect(Pose3.Of(c.transform), origin, d, out float t, out Vector3 n) || t > maxDistance) continue;
                var hit = new RaycastHit { collider = c, distance = t, point = origin + d * t, normal = n };
                if (firstOnly && hits.Count > 0) { if (t < hits[0].distance) hits[0] = hit; }
                else hits.Add(hit);
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = Cast(origin, direction, maxDistance, layerMask, true);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        /// <summary>Every hit along the ray, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Cast(ray.origin, ray.direction, maxDistance, layerMask, false).ToArray();

        static bool Touches(Collider c, Vector3 p, float r)
        {
            Vector3 v = c.Closest(Pose3.Of(c.transform), p) - p;
            return Pose3.Dot(v, v) <= r * r;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
            => Candidates(layerMask).FindAll(c => Touches(c, position, radius)).ToArray();

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
            => Candidates(layerMask).Exists(c => Touches(c, position, radius));

        // ---- trigger and collision messages ----

        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>
        /// This is looser than the engine's exact shape test: two shapes that are not round count
        /// as touching as soon as their world bounding boxes overlap, and a round shape is measured
        /// from the point on its core segment nearest the other box's centre.
        /// </summary>
        static bool Overlap(Collider a, Pose3 pa, Bounds ba, Collider b, Pose3 pb, Bounds bb)
        {
            Vector3 amin = ba.min, amax = ba.max, bmin = bb.min, bmax = bb.max;
            if (amin.x > bmax.x || bmin.x > amax.x || amin.y > bmax.y || bmin.y > amax.y || amin.z > bmax.z || bmin.z > amax.z) return false;
            // A round shape is tested by the distance from its core to the other shape.
            if (!a.Round(pa, out _, out _, out _)) { (a, pa, ba, b, pb, bb) = (b, pb, bb, a, pa, ba); if (!a.Round(pa, out _, out _, out _)) return true; }
            a.Round(pa, out Vector3 s0, out Vector3 s1, out float r);
            Vector3 core = Pose3.ClosestOnSegment(s0, s1, bb.center);
            Vector3 v = b.Closest(pb, core) - core;
            return Pose3.Dot(v, v) <= r * r;
        }

        /// <summary>Called once a frame by the loop. Pairs of overlapping colliders where one side has a Rigidbody
        /// (on its object or a parent, as the engine requires) get OnTriggerEnter/Stay/Exit(Collider) when either is a
        /// trigger, else OnCollisionEnter/Stay/Exit(Collision). A pair whose collider is destroyed or disabled is
        /// dropped without an exit call, as in the engine.</summary>
        internal static void StepTriggers()
        {
            Collider.all.RemoveAll(c => c == null);
            List<Collider> live = Candidates(AllLayers);
            int n = live.Count;
            var poses = new Pose3[n]; var boxes = new Bounds[n]; var bodies = new Rigidbody[n];
            for (int i = 0; i < n; i++)
            {
                poses[i] = Pose3.Of(live[i].transform);
                boxes[i] = live[i].WorldBounds(poses[i]);
                bodies[i] = live[i].attachedRigidbody;
            }
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                {
                    // Any Rigidbody qualifies a pair here, while the engine sends collision (not
                    // trigger) messages only when at least one side is a non-kinematic body.
                    if (bodies[i] == null ? bodies[j] == null : (object)bodies[i] == bodies[j]) continue; // needs a body; not within one body
                    if (Overlap(live[i], poses[i], boxes[i], live[j], poses[j], boxes[j])) now.Add((live[i], live[j]));
                }
            var gone = new List<(Collider, Collider)>();
            foreach (var p in touching)
                if (!now.Contains(p) && p.Item1.Live && p.Item2.Live) gone.Add(p);
            foreach (var p in now) Send(p, touching.Contains(p) ? "Stay" : "Enter");
            foreach (var p in gone) Send(p, "Exit");
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Send((Collider a, Collider b) p, string phase)
        {
            bool trigger = p.a.isTrigger || p.b.isTrigger;
            Deliver(p.a, p.b, trigger, phase);
            Deliver(p.b, p.a, trigger, phase);
        }

        static void Deliver(Collider self, Collider other, bool trigger, string phase)
        {
            if (!self.Live || other == null) return;
            GameObject target = self.gameObject;
            Rigidbody body = self.attachedRigidbody;
            if (trigger)
            {
                string msg = "OnTrigger" + phase;
                target.SendMessage(msg, other, SendMessageOptions.DontRequireReceiver);
                if (body != null && body.gameObject != target) body.gameObject.SendMessage(msg, other, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                Rigidbody ob = other.attachedRigidbody;
                var info = new Collision { collider = other, gameObject = ob != null ? ob.gameObject : other.gameObject };
                (body != null ? body.gameObject : target).SendMessage("OnCollision" + phase, info, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}

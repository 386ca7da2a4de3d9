// Stand-in for UnityEngine.Random: the engine's global random numbers, from an own seedable xorshift128
// generator (a fixed default seed, so runs repeat).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static uint s0, s1, s2, s3;
        static int currentSeed;

        static Random() { InitState(0); }

        /// <summary>The seed last given; setting it restarts the sequence.</summary>
        public static int seed
        {
            get => currentSeed;
            set => InitState(value);
        }

        /// <summary>Restarts the sequence from seed: equal seeds give equal sequences.</summary>
        public static void InitState(int seed)
        {
            currentSeed = seed;
            // Spread the seed over the four state words with a multiplicative recurrence.
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
            if ((s0 | s1 | s2 | s3) == 0) s3 = 1u;
        }

        static uint NextUInt()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1; s1 = s2; s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value => (float)(NextUInt() / (double)uint.MaxValue);

        /// <summary>An int in [min, max) (max excluded); min when they are equal; in (max, min] when max &lt; min.</summary>
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            long span = (long)max - min;
            long offset = (long)(NextUInt() % (ulong)Math.Abs(span));
            return (int)(span > 0 ? min + offset : min - offset);
        }

        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float min, float max) => min + (max - min) * value;

        /// <summary>A point uniformly inside the sphere of radius 1.</summary>
        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = new Vector3(value * 2f - 1f, value * 2f - 1f, value * 2f - 1f);
                    if (p.sqrMagnitude <= 1f) return p;
                }
            }
        }
    }
}

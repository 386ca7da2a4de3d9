// Stand-in for UnityEngine.AnimationCurve and Keyframe: a curve through keys (time, value), evaluated by straight
// lines between neighbouring keys and held at the first/last value outside them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] keysValue;

        public AnimationCurve() : this(new Keyframe[0]) { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        /// <summary>The keys, sorted by time.</summary>
        public Keyframe[] keys
        {
            get { return (Keyframe[])keysValue.Clone(); }
            set
            {
                var sorted = new List<Keyframe>(value ?? new Keyframe[0]);
                sorted.Sort((a, b) => a.time.CompareTo(b.time));
                keysValue = sorted.ToArray();
            }
        }

        public float Evaluate(float time)
        {
            Keyframe[] k = keysValue;
            if (k.Length == 0) return 0f;
            if (time <= k[0].time) return k[0].value;
            if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
            int i = 1;
            while (k[i].time < time) i++;
            Keyframe a = k[i - 1], b = k[i];
            float span = b.time - a.time;
            return span <= 0f ? b.value : a.value + (b.value - a.value) * ((time - a.time) / span);
        }
    }
}

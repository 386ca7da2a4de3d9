// Stand-in for UnityEngine.ParticleSystem, ParticleSystemRenderer and ParticleSystemStopBehavior: no particles
// exist, but a system that plays runs its time on with game time while active; it counts as playing until stopped
// or paused, or, when it does not loop, until its duration plus the particles' start lifetime has passed. Plays on
// awake by default, as the engine's do; start colour, size and lifetime keep what the code sets.
using System;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    /// <summary>Comes with every ParticleSystem, as in the engine; draws nothing.</summary>
    public sealed class ParticleSystemRenderer : Renderer { }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Behaviour
    {
        public bool playOnAwake = true;
        public bool loop = true;
        /// <summary>Seconds of one emission cycle.</summary>
        public float duration = 5f;
        public float startLifetime = 5f;
        public float startSize = 1f;
        public Color startColor = Color.white;

        [NonSerialized] bool playing, paused;
        [NonSerialized] float elapsed;

        public bool isPlaying { get { return playing && !paused; } }

        /// <summary>Seconds into the current cycle.</summary>
        public float time
        {
            get { return loop ? (duration > 0 ? elapsed % duration : 0f) : Math.Min(elapsed, duration); }
            set { elapsed = Math.Max(0f, value); }
        }

        public void Play() { Play(true); }
        /// <summary>Starts (or resumes after Pause) this system and, with withChildren, those below it.</summary>
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                if (!ps.playing) ps.elapsed = 0f;
                ps.playing = true;
                ps.paused = false;
            }
        }

        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem ps in Targets(withChildren)) { ps.playing = false; ps.paused = false; }
        }

        public void Pause() { Pause(true); }
        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren)) if (ps.playing) ps.paused = true;
        }

        ParticleSystem[] Targets(bool withChildren)
        {
            return withChildren && gameObject != null ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        void OnEnable() { if (playOnAwake) { playing = true; paused = false; elapsed = 0f; } }

        void Update()
        {
            if (!playing || paused) return;
            elapsed += Time.deltaTime;
            if (!loop && elapsed >= duration + startLifetime) playing = false;
        }
    }
}

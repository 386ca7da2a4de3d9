// Stand-in for UnityEngine.Animation (the legacy animation player), AnimationClip, AnimationState, WrapMode and
// AnimationCullingType: nothing moves, but playing a clip runs its state's time on in Update (game time, only while
// the component is enabled and active) until the clip's length has passed, as the wrap mode says; isPlaying,
// clip, wrapMode and cullingType keep what the code sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Legacy animation types that keep only playback state: Update advances each playing state's
    /// time and then ends, clamps or wraps it by the wrap mode, but no clip is ever sampled, so
    /// nothing moves as it would in Unity.
    /// </summary>
    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

    public sealed class AnimationClip : Object
    {
        float lengthValue = 1f;
        public WrapMode wrapMode = WrapMode.Default;

        /// <summary>A clip made without keys lasts one second.</summary>
        public AnimationClip() { }

        /// <summary>Seconds.</summary>
        public float length { get { return lengthValue; } internal set { lengthValue = value; } }
    }

    /// <summary>One clip's playback in an Animation.</summary>
    public sealed class AnimationState
    {
        internal AnimationState(string name, AnimationClip clip) { this.name = name; this.clip = clip; }

        public string name;
        public AnimationClip clip;
        public bool enabled;
        public float time;
        public float speed = 1f;
        public WrapMode wrapMode = WrapMode.Default;

        public float length { get { return clip != null ? clip.length : 0f; } }
        public float normalizedTime { get { return length > 0 ? time / length : 0f; } set { time = value * length; } }
    }

    public sealed class Animation : Behaviour
    {
        AnimationClip clipValue;
        public bool playAutomatically = true;
        public WrapMode wrapMode = WrapMode.Default;
        public AnimationCullingType cullingType = AnimationCullingType.AlwaysAnimate;
        List<AnimationClip> clips = new List<AnimationClip>();
        List<string> clipNames = new List<string>();
        [NonSerialized] Dictionary<string, AnimationState> states;

        /// <summary>The default clip, played by Play() and automatically when the component is enabled.</summary>
        public AnimationClip clip
        {
            get { return clipValue; }
            set
            {
                clipValue = value;
                if (value != null && GetClip(value.name) == null) AddClip(value, value.name);
            }
        }

        Dictionary<string, AnimationState> States()
        {
            if (states == null)
            {
                states = new Dictionary<string, AnimationState>();
                for (int i = 0; i < clips.Count; i++) states[clipNames[i]] = new AnimationState(clipNames[i], clips[i]);
            }
            return states;
        }

        /// <summary>The state of the clip added under this name, or null.</summary>
        public AnimationState this[string name] { get { return name != null && States().TryGetValue(name, out AnimationState s) ? s : null; } }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) throw new ArgumentNullException(nameof(clip));
            int i = clipNames.IndexOf(newName);
            if (i >= 0) { clips[i] = clip; clipNames[i] = newName; }
            else { clips.Add(clip); clipNames.Add(newName); }
            States()[newName] = new AnimationState(newName, clip);
        }

        public AnimationClip GetClip(string name)
        {
            int i = clipNames.IndexOf(name);
            return i >= 0 ? clips[i] : null;
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in States().Values) if (s.enabled) return true;
                return false;
            }
        }

        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

        /// <summary>Plays the default clip.</summary>
        public bool Play()
        {
            if (clipValue == null) return false;
            return Play(NameOf(clipValue));
        }

        /// <summary>Plays the named clip and stops the others; a clip already playing is not restarted.</summary>
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState s in States().Values)
                if (s != state) { s.enabled = false; s.time = 0f; }
            if (!state.enabled) { state.enabled = true; state.time = 0f; }
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState s in States().Values) { s.enabled = false; s.time = 0f; }
        }

        string NameOf(AnimationClip c)
        {
            int i = clips.IndexOf(c);
            return i >= 0 ? clipNames[i] : c.name;
        }

        WrapMode EffectiveWrap(AnimationState s)
        {
            if (s.wrapMode != WrapMode.Default) return s.wrapMode;
            if (wrapMode != WrapMode.Default) return wrapMode;
            if (s.clip != null && s.clip.wrapMode != WrapMode.Default) return s.clip.wrapMode;
            return WrapMode.Once;
        }

        void OnEnable()
        {
            if (playAutomatically && clipValue != null) Play();
        }

        void Update()
        {
            float dt = Time.deltaTime;
            foreach (AnimationState s in States().Values)
            {
                if (!s.enabled) continue;
                s.time += dt * s.speed;
                float len = s.length;
                if (s.time < len) continue;
                switch (EffectiveWrap(s))
                {
                    // PingPong wraps like Loop in this stub, so time starts again from zero,
                    // whereas Unity plays a PingPong clip back and forth, reversing at each end.
                    case WrapMode.Loop:
                    case WrapMode.PingPong:
                        if (len > 0) s.time %= len;
                        break;
                    case WrapMode.ClampForever:
                        s.time = len;
                        break;
                    default:
                        s.enabled = false;
                        s.time = 0f;
                        break;
                }
            }
        }
    }
}

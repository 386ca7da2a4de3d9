// Stand-in for UnityEngine.AudioSource, AudioClip, AudioListener and UnityEngine.Audio.AudioMixer: nothing is heard,
// but a source plays a clip for the clip's length on the audio clock (unscaled time, held still while
// AudioListener.pause is set), so isPlaying is true while a clip or one-shot would be sounding. Volumes, mixer
// parameters and listener settings keep what the code sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float lengthValue = 1f;

        /// <summary>A placeholder clip lasts one second.</summary>
        internal AudioClip() { }

        /// <summary>Seconds.</summary>
        public float length { get { return lengthValue; } internal set { lengthValue = value; } }

        /// <summary>A silent clip of lengthSamples / frequency seconds.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (frequency <= 0) throw new ArgumentException("frequency must be positive");
            return new AudioClip { name = name, lengthValue = lengthSamples / (float)frequency };
        }
    }

    public sealed class AudioListener : Behaviour
    {
        static float volumeValue = 1f;
        static bool paused;
        static double pausedSince, pausedTotal;

        /// <summary>The master volume (0..1).</summary>
        public static float volume { get { return volumeValue; } set { volumeValue = value; } }

        /// <summary>Holds the audio clock still, so playing sources neither advance nor end.</summary>
        public static bool pause
        {
            get { return paused; }
            set
            {
                if (value == paused) return;
                double now = Time.realtimeSinceStartup;
                if (value) pausedSince = now; else pausedTotal += now - pausedSince;
                paused = value;
            }
        }

        /// <summary>Seconds of audio played since start: unscaled time less the paused stretches.</summary>
        internal static double Clock
        {
            get
            {
                double now = Time.realtimeSinceStartup;
                return now - pausedTotal - (paused ? now - pausedSince : 0);
            }
        }
    }

    public sealed class AudioSource : Behaviour
    {
        AudioClip clipValue;
        float volumeValue = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public bool ignoreListenerVolume;

        [NonSerialized] bool playing;
        [NonSerialized] double playStart;
        [NonSerialized] List<double> oneShotEnds = new List<double>();

        public AudioClip clip { get { return clipValue; } set { clipValue = value; } }
        public float volume { get { return volumeValue; } set { volumeValue = Mathf.Clamp01(value); } }

        /// <summary>True while the clip (unless it loops, for its length) or a one-shot is sounding.</summary>
        public bool isPlaying
        {
            get
            {
                double now = AudioListener.Clock;
                if (playing && (clipValue == null || (!loop && now - playStart >= clipValue.length))) playing = false;
                oneShotEnds.RemoveAll(end => end <= now);
                return playing || oneShotEnds.Count > 0;
            }
        }

        bool CanPlay()
        {
            if (isActiveAndEnabled) return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        /// <summary>Starts the clip from its beginning.</summary>
        public void Play()
        {
            if (!CanPlay() || clipValue == null) return;
            playing = true;
            playStart = AudioListener.Clock;
        }

        /// <summary>Plays a clip once over whatever is playing, without changing the source's clip.</summary>
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) { Debug.LogWarning("PlayOneShot was called with a null AudioClip."); return; }
            if (!CanPlay()) return;
            oneShotEnds.Add(AudioListener.Clock + clip.length);
        }

        /// <summary>Stops the clip and the one-shots.</summary>
        public void Stop()
        {
            playing = false;
            oneShotEnds.Clear();
        }

        /// <summary>Plays a clip at a point from a temporary object that is destroyed when the clip ends.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            if (clip == null) return;
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Destroy(go, clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
        }

        void OnEnable()
        {
            if (playOnAwake && clipValue != null) Play();
        }

        void OnDisable() { Stop(); }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        [NonSerialized] Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// <summary>Sets an exposed parameter (e.g. a volume in dB).</summary>
        public bool SetFloat(string name, float value)
        {
            if (string.IsNullOrEmpty(name)) return false;
            parameters[name] = value;
            return true;
        }
    }
}

// Stand-in for UnityEngine.MovieTexture and UnityEngine.Video.VideoPlayer/VideoClip: nothing is shown, but a movie
// or video plays for its length (in unscaled time): isPlaying is true meanwhile, and a video player that reaches the
// end of its clip raises loopPointReached from its Update, then stops unless it loops.
using System;

namespace UnityEngine
{
    public sealed class MovieTexture : Texture
    {
        float durationValue = 1f;
        public bool loop;
        [NonSerialized] AudioClip audioClipValue;
        [NonSerialized] bool playing;
        [NonSerialized] double playStart;

        /// <summary>A placeholder movie: 1280x720, one second long.</summary>
        internal MovieTexture() { widthValue = 1280; heightValue = 720; }

        /// <summary>Seconds.</summary>
        public float duration { get { return durationValue; } internal set { durationValue = value; } }

        /// <summary>The movie's sound track, as long as the movie.</summary>
        public AudioClip audioClip
        {
            get
            {
                if (audioClipValue == null) audioClipValue = new AudioClip { name = name, length = durationValue };
                return audioClipValue;
            }
        }

        public bool isPlaying
        {
            get
            {
                if (playing && !loop && Time.realtimeSinceStartup - playStart >= durationValue) playing = false;
                return playing;
            }
        }

        public void Play()
        {
            if (isPlaying) return;
            playing = true;
            playStart = Time.realtimeSinceStartup;
        }

        public void Stop() { playing = false; }
    }
}

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        double lengthValue = 1.0;

        /// <summary>A placeholder clip lasts one second.</summary>
        internal VideoClip() { }

        /// <summary>Seconds.</summary>
        public double length { get { return lengthValue; } internal set { lengthValue = value; } }
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        /// <summary>Raised when playback reaches the end of the clip.</summary>
        [field: NonSerialized] public event EventHandler loopPointReached;

        public VideoClip clip;
        public bool playOnAwake = true;
        public bool isLooping;

        [NonSerialized] bool playing;
        [NonSerialized] double timeValue;

        public bool isPlaying { get { return playing; } }
        /// <summary>Seconds into the clip.</summary>
        public double time { get { return timeValue; } set { timeValue = Math.Max(0, value); } }
        public double length { get { return clip != null ? clip.length : 0; } }

        public void Play()
        {
            if (clip == null) { Debug.LogWarning("VideoPlayer cannot play: no clip is set"); return; }
            if (!playing) timeValue = 0;
            playing = true;
        }

        public void Stop()
        {
            playing = false;
            timeValue = 0;
        }

        void OnEnable() { if (playOnAwake) Play(); }

        void OnDisable() { Stop(); }

        void Update()
        {
            if (!isPlaying) return;
            timeValue += Time.unscaledDeltaTime;
            double len = length;
            if (timeValue < len) return;
            if (isLooping && len > 0) timeValue %= len;
            else { playing = false; timeValue = len; }
            loopPointReached?.Invoke(this);
        }
    }
}

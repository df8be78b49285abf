// Stand-in for Unity's audio types (the Unity engine is not available here): no sound is output; an AudioSource keeps
// the state that the code sets and reads, and is playing until its clip's length has passed.
using System;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }

    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length
        {
            get { return frequency == 0 ? 0f : (float)samples / frequency; }
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // The stream flag is ignored in this stub; in Unity it makes the clip stream its data.
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        private float _startedAt;
        private float _offset;
        private bool _playing;
        private bool _paused;

        public AudioClip clip { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        /// <summary>
        /// Volume and pitch are kept exactly as set in this stub, while Unity clamps volume to the
        /// range 0 to 1.
        /// </summary>
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }

        private float Elapsed
        {
            get { return _paused ? _offset : _offset + (Time.unscaledTime - _startedAt) * Math.Abs(pitch); }
        }

        public bool isPlaying
        {
            get
            {
                if (!_playing || _paused || clip == null)
                {
                    return false;
                }
                return loop || Elapsed < clip.length;
            }
        }

        public float time
        {
            get
            {
                if (clip == null || !_playing)
                {
                    return 0f;
                }
                var elapsed = Elapsed;
                return loop && clip.length > 0f ? elapsed % clip.length : Math.Min(elapsed, clip.length);
            }
            set
            {
                _offset = value;
                _startedAt = Time.unscaledTime;
            }
        }

        public void Play()
        {
            PlayDelayed(0f);
        }

        public void PlayDelayed(float delay)
        {
            _playing = true;
            _paused = false;
            _offset = -delay * Math.Abs(pitch);
            _startedAt = Time.unscaledTime;
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
            _offset = 0f;
        }

        // A disabled or destroyed source stops playing.
        private void OnDisable()
        {
            Stop();
        }

        public void Pause()
        {
            if (_playing && !_paused)
            {
                _offset = Elapsed;
                _paused = true;
            }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }

    public class AudioMixer : Object
    {
        private readonly System.Collections.Generic.Dictionary<string, float> _parameters = new System.Collections.Generic.Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            // Any name is stored and true is returned in this stub, while Unity returns false for
            // a name that is not an exposed parameter of the mixer.
            _parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            // Only names set before through SetFloat are found in this stub, while Unity also
            // reads exposed parameters that were never set.
            return _parameters.TryGetValue(name, out value);
        }
    }
}

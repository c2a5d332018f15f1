// Stands in for Unity's UnityEngine.AudioSource: keeps its clip and settings and plays nothing, but counts as playing for the clip's
// length on the game clock, as the code waits on that.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        private bool _playing;
        private bool _paused;
        private float _position;
        private float _since;

        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public bool loop { get; set; }

        public bool playOnAwake { get; set; } = true;

        /// <summary>True from Play until the clip's end (never ending while it loops), except while paused; never without a clip.</summary>
        public bool isPlaying
        {
            get { return _playing && !_paused && clip != null && (loop || Position() < clip.length); }
        }

        public void Play()
        {
            _playing = true;
            _paused = false;
            _position = 0f;
            _since = Time.time;
        }

        /// <summary>Plays a clip over the current one without changing the source's own state.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
        }

        public void Pause()
        {
            if (_playing && !_paused)
            {
                _position = Position();
                _paused = true;
            }
        }

        public void UnPause()
        {
            if (_paused)
            {
                _paused = false;
                _since = Time.time;
            }
        }

        private float Position()
        {
            return _paused ? _position : _position + Time.time - _since;
        }
    }
}

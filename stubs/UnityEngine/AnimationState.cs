// Stands in for Unity's UnityEngine.AnimationState: one clip's playback state in a legacy Animation; its time runs with the game clock.
namespace UnityEngine
{
    public class AnimationState
    {
        private float _time;
        private float _speed = 1f;
        private float _since;

        internal AnimationState(string name, AnimationClip clip)
        {
            this.name = name;
            this.clip = clip;
        }

        public string name { get; set; }

        public AnimationClip clip { get; private set; }

        public bool enabled { get; set; }

        public float length { get { return clip == null ? 0f : clip.length; } }

        /// <summary>Seconds into the clip: while enabled it runs on at speed times the game time passed.</summary>
        public float time
        {
            get { return enabled ? _time + (Time.time - _since) * _speed : _time; }
            set { _time = value; _since = Time.time; }
        }

        public float speed
        {
            get { return _speed; }
            set { time = time; _speed = value; }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        internal void Play()
        {
            time = 0f;
            enabled = true;
        }

        internal void Stop()
        {
            time = time;
            enabled = false;
        }
    }
}

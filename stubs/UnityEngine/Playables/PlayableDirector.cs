// Stands in for Unity's UnityEngine.Playables.PlayableDirector: plays a playable asset on the game clock and keeps its bindings;
// nothing is animated.
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        private readonly Dictionary<Object, Object> _bindings = new Dictionary<Object, Object>();
        private double _time;
        private float _since;
        private bool _playing;

        public bool playOnAwake { get; set; } = true;

        public PlayableAsset playableAsset { get; set; }

        public DirectorWrapMode extrapolationMode { get; set; } = DirectorWrapMode.Hold;

        /// <summary>Seconds into the asset. While playing it runs with the game clock; past the end it holds, loops, or stops back at 0.</summary>
        public double time
        {
            get
            {
                double t = _playing ? _time + (Time.time - _since) : _time;
                double length = playableAsset == null ? 0d : playableAsset.duration;
                if (t < length || !_playing)
                {
                    return t;
                }
                switch (extrapolationMode)
                {
                    case DirectorWrapMode.Loop:
                        return length > 0d ? t % length : 0d;
                    case DirectorWrapMode.None:
                        Stop();
                        return 0d;
                    default:
                        return length;
                }
            }
            set
            {
                _time = value;
                _since = Time.time;
            }
        }

        public void Play()
        {
            time = _playing ? time : _time;
            _playing = true;
        }

        public void Play(PlayableAsset asset, DirectorWrapMode mode)
        {
            playableAsset = asset;
            extrapolationMode = mode;
            Play();
        }

        public void Pause()
        {
            _time = time;
            _playing = false;
        }

        public void Resume()
        {
            Play();
        }

        public void Stop()
        {
            _playing = false;
            _time = 0d;
        }

        /// <summary>Applies the asset at the current time: the stand-in animates nothing.</summary>
        public void Evaluate()
        {
        }

        public void RebuildGraph()
        {
        }

        public void SetGenericBinding(Object key, Object value)
        {
            _bindings[key] = value;
        }

        public Object GetGenericBinding(Object key)
        {
            Object value;
            return key != null && _bindings.TryGetValue(key, out value) ? value : null;
        }
    }
}

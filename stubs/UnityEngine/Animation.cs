// Stands in for Unity's UnityEngine.Animation: the legacy player keeps its clips' states; playing moves nothing.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour, IEnumerable
    {
        private readonly List<AnimationState> _states = new List<AnimationState>();
        private AnimationClip _clip;

        /// <summary>The default clip; setting it adds a state for it.</summary>
        public AnimationClip clip
        {
            get { return _clip; }
            set
            {
                _clip = value;
                if (value != null && this[value.name] == null)
                {
                    _states.Add(new AnimationState(value.name, value));
                }
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            _states.RemoveAll(s => s.name == newName);
            _states.Add(new AnimationState(newName, clip));
        }

        /// <summary>Plays the default clip from its start.</summary>
        public bool Play()
        {
            AnimationState state = _clip == null ? null : _states.Find(s => s.clip == _clip);
            if (state == null)
            {
                return false;
            }
            state.Play();
            return true;
        }

        public AnimationState this[string name]
        {
            get { return _states.Find(s => s.name == name); }
        }

        /// <summary>True while a playing state has not run past the end of a clip that does not loop.</summary>
        public bool isPlaying
        {
            get { return _states.Exists(s => s.enabled && (s.clip.isLooping || s.time < s.length)); }
        }

        public IEnumerator GetEnumerator()
        {
            return _states.GetEnumerator();
        }
    }
}

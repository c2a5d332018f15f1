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

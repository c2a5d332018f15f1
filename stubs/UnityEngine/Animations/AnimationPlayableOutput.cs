// Stands in for Unity's UnityEngine.Animations.AnimationPlayableOutput: the graph output that drives an Animator from a source playable.
using UnityEngine.Playables;

namespace UnityEngine.Animations
{
    public struct AnimationPlayableOutput
    {
        private sealed class State
        {
            internal Animator target;
            internal Playable source;
        }

        private readonly State _state;

        private AnimationPlayableOutput(State state)
        {
            _state = state;
        }

        public static AnimationPlayableOutput Create(PlayableGraph graph, string name, Animator target)
        {
            return new AnimationPlayableOutput(new State { target = target });
        }

        public void SetSourcePlayable(Playable value)
        {
            _state.source = value;
        }
    }
}

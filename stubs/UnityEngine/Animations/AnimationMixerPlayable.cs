// Stands in for Unity's UnityEngine.Animations.AnimationMixerPlayable: a playable that blends its inputs by weight (weights kept, no pose).
using UnityEngine.Playables;

namespace UnityEngine.Animations
{
    public struct AnimationMixerPlayable
    {
        private readonly PlayableNode _node;

        private AnimationMixerPlayable(PlayableNode node)
        {
            _node = node;
        }

        /// <summary>
        /// This stub ignores both the graph and normalizeWeights, whereas Unity builds the mixer
        /// inside that graph and can normalize its input weights.
        /// </summary>
        public static AnimationMixerPlayable Create(PlayableGraph graph, int inputCount = 0, bool normalizeWeights = false)
        {
            return new AnimationMixerPlayable(new PlayableNode(inputCount));
        }

        public static implicit operator Playable(AnimationMixerPlayable mixer)
        {
            return new Playable(mixer._node);
        }

        public bool IsValid()
        {
            return _node != null && !_node.destroyed;
        }

        public void Destroy()
        {
            _node.destroyed = true;
        }

        public void Pause()
        {
            _node.paused = true;
        }

        public int GetInputCount()
        {
            return _node.inputs.Count;
        }

        public Playable GetInput(int inputPort)
        {
            return new Playable(inputPort >= 0 && inputPort < _node.inputs.Count ? _node.inputs[inputPort] : null);
        }

        public void SetInputWeight(int inputIndex, float weight)
        {
            _node.SetInputCount(inputIndex + 1);
            _node.weights[inputIndex] = weight;
        }
    }
}

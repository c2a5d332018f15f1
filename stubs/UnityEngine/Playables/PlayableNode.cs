// Stands in for the node behind Unity's playable handles (UnityEngine.Playables): a playable's inputs, weights, time and speed.
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    internal sealed class PlayableNode
    {
        internal readonly List<PlayableNode> inputs = new List<PlayableNode>();
        internal readonly List<float> weights = new List<float>();
        internal double time;
        internal double speed = 1d;
        internal bool paused;
        internal bool destroyed;
        internal AnimationClip clip;

        internal PlayableNode(int inputCount)
        {
            SetInputCount(inputCount);
        }

        internal void SetInputCount(int count)
        {
            while (inputs.Count < count)
            {
                inputs.Add(null);
                weights.Add(0f);
            }
        }
    }
}

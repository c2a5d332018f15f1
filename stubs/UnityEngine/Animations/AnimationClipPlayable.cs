// Stands in for Unity's UnityEngine.Animations.AnimationClipPlayable: a playable that plays one clip.
using UnityEngine.Playables;

namespace UnityEngine.Animations
{
    public struct AnimationClipPlayable
    {
        private readonly PlayableNode _node;

        private AnimationClipPlayable(PlayableNode node)
        {
            _node = node;
        }

        /// <summary>
        /// This stub ignores the graph argument, whereas Unity creates the playable inside that
        /// graph.
        /// </summary>
        public static AnimationClipPlayable Create(PlayableGraph graph, AnimationClip clip)
        {
            return new AnimationClipPlayable(new PlayableNode(0) { clip = clip });
        }

        public static implicit operator Playable(AnimationClipPlayable playable)
        {
            return new Playable(playable._node);
        }
    }
}

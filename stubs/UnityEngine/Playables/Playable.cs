// Stands in for Unity's UnityEngine.Playables.Playable: a handle to a node of a PlayableGraph; Null is the handle to nothing.
namespace UnityEngine.Playables
{
    public struct Playable
    {
        internal readonly PlayableNode node;

        internal Playable(PlayableNode node)
        {
            this.node = node;
        }

        public static Playable Null { get { return new Playable(null); } }

        public bool IsValid()
        {
            return node != null && !node.destroyed;
        }

        public void SetSpeed(double value)
        {
            node.speed = value;
        }

        public void SetTime(double value)
        {
            node.time = value;
        }

        public bool Equals(Playable other)
        {
            return node == other.node;
        }
    }
}

// Stands in for Unity's UnityEngine.Playables.PlayableBinding: one output of a playable asset, keyed by its source object.
namespace UnityEngine.Playables
{
    public struct PlayableBinding
    {
        internal PlayableBinding(Object sourceObject)
        {
            this.sourceObject = sourceObject;
        }

        public Object sourceObject { get; }
    }
}

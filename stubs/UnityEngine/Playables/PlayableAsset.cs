// Stands in for Unity's UnityEngine.Playables.PlayableAsset: an asset a PlayableDirector plays, with its length and outputs.
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public abstract class PlayableAsset : ScriptableObject
    {
        public virtual double duration { get { return 0d; } }

        public virtual IEnumerable<PlayableBinding> outputs { get { return new PlayableBinding[0]; } }
    }
}

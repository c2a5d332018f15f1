// Stands in for Unity's UnityEngine.RuntimeAnimatorController: an animator's controller asset and the clips it holds.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        internal AnimationClip[] clips = new AnimationClip[0];

        public virtual AnimationClip[] animationClips { get { return (AnimationClip[])clips.Clone(); } }
    }
}

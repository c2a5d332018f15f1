using UnityEngine;

namespace ShoeCore
{
    /// <summary>
    /// 鞋楦: the shoe last the parts are fitted on (a skinned mesh under this object), posed by its animation as the
    /// foot changes.
    /// </summary>
    public class XuanManager : MonoBehaviour
    {
        public static XuanManager singleton { get; private set; }

        private void Awake()
        {
            singleton = this;
        }

        private void OnDestroy()
        {
            if (singleton == this)
            {
                singleton = null;
            }
        }

        public SkinnedMeshRenderer GetXiexuanSkin()
        {
            return GetComponentInChildren<SkinnedMeshRenderer>(true);
        }

        /// <summary>
        /// Poses the last at the foot's point of its animation: percent 0 is the first frame, 1 the last; a percent
        /// outside 0..1 (-1: no foot set) leaves the pose as it is.
        /// </summary>
        public void SampleXiexuanAnimWithFoot(float percent)
        {
            Animator animator = GetComponentInChildren<Animator>(true);
            if (percent < 0f || percent > 1f || animator == null || animator.runtimeAnimatorController == null)
            {
                return;
            }
            foreach (AnimationClip clip in animator.runtimeAnimatorController.animationClips)
            {
                clip.SampleAnimation(animator.gameObject, clip.length * percent);
            }
        }
    }
}

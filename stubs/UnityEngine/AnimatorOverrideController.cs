// Stands in for Unity's UnityEngine.AnimatorOverrideController: a controller whose clips are replaced by name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private readonly Dictionary<string, AnimationClip> _overrides = new Dictionary<string, AnimationClip>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        /// <summary>The clip playing in place of the controller's clip of this name (the original when none is set).</summary>
        public AnimationClip this[string name]
        {
            get
            {
                AnimationClip clip;
                if (_overrides.TryGetValue(name, out clip))
                {
                    return clip;
                }
                return runtimeAnimatorController == null ? null : System.Array.Find(runtimeAnimatorController.animationClips, c => c != null && c.name == name);
            }
            set { _overrides[name] = value; }
        }

        /// <summary>The controller's clips with the overrides put in their places.</summary>
        public override AnimationClip[] animationClips
        {
            get
            {
                AnimationClip[] clips = runtimeAnimatorController == null ? new AnimationClip[0] : runtimeAnimatorController.animationClips;
                for (int i = 0; i < clips.Length; i++)
                {
                    AnimationClip clip;
                    if (clips[i] != null && _overrides.TryGetValue(clips[i].name, out clip))
                    {
                        clips[i] = clip;
                    }
                }
                return clips;
            }
        }
    }
}

/*
 * Declares the animation operations an agent's role can receive and implements them for a game
 * object that carries a Character. The resource-id variants resolve the id through two chained
 * asynchronous ResFactory calls. They first fetch the asset file, then load it as an animation,
 * and then hand the resulting clip to the matching clip-based method.
 */
using UnityEngine;
using AgentSystem;
using AgentSystemAction;
using HDAvatarEditer;
using GarreLor;

namespace AgentSystemExtension
{
    public interface IRoleAnimationAction
    {
        void PlayMorphAnimation(AnimationClip clip);

        void PlayMorphAnimation(string resId);

        void PlayAnimationClip(AnimationClip clip);

        void PlayAnimation(string resId);

        void SampleAnimationClip(AnimationClip clip, float time);

        void SampleMorphAnimationClip(AnimationClip clip, float time);
    }

    class RoleAnimationActions : BaseAction,IRoleAnimationAction
    {
        protected Character character = null;

        AnimatorOverrideController ovController;
        Animator m_Animator;
        AnimationClip faceAnim;
        AnimationClip bodyAnim;

        public RoleAnimationActions(GameObject owner) : base(owner)
        {
            // Without a Character the Animator is not looked up either, so m_Animator stays null.
            character = Owner?.GetComponent<Character>();
            if (character == null)
            {
                Debug.Log("Character not find");
                return;
            }
            m_Animator = Owner?.GetComponentInChildren<Animator>();
        }

        public void PlayAnimation(string resId)
        {
            ResFactory.Instance.GetAssetFile(resId, (DownloadData x) =>
            {
                ResFactory.Instance.LoadRes(GarreLor.LoaderResType.Animation, resId, (ResLoaderData baseData) =>
                {
                    // The as-cast yields null for a missing or non-animation resource, and that
                    // null is passed on unchecked.
                    AnimationClip clip = baseData.Get() as AnimationClip;
                    this.PlayAnimationClip(clip);
                });
            });
        }
        public void PlayAnimationClip(AnimationClip clip)
        {
            ///动画播放暂时不对外开放 因为模型需要动态创建Aniamtor有些能力没有加上 
        }


        public void PlayMorphAnimation(string resId)
        {
            ResFactory.Instance.GetAssetFile(resId, (DownloadData x) =>
            {
                ResFactory.Instance.LoadRes(GarreLor.LoaderResType.Animation, resId, (ResLoaderData baseData) =>
                {
                    AnimationClip clip = baseData.Get() as AnimationClip;
                    // character is checked when the load completes, not at call time, so a helper
                    // built without one logs here only after the load.
                    if (character == null)
                    {
                        Debug.Log("Character not find");
                        return;
                    }
                    PlayMorphAnimation(clip);
                });
            });
        }

        public void SampleAnimationClip(AnimationClip clip, float time)
        {
        }

        public void PlayMorphAnimation(AnimationClip clip)
        {
           
        }

        public void SampleMorphAnimationClip(AnimationClip clip, float time)
        {
        }
    }
}

/*
 * Front end that turns play, stop and sample requests into parameters for one cached
 * PlayAnimationAction on the owner. The Animator getter finds or adds an Animator once and
 * remembers a controller to restore later. Both play methods return null without an Animator;
 * otherwise they write every Param field and start the action with StopPrev interruption. Sampling
 * bypasses the action and poses the Animator's GameObject directly from a clip.
 */
using AgentSystemAction;
using UnityEngine;

namespace ActionSystemCommon
{
    internal class AnimationActions : BaseAction, IAnimationAction
    {
        private Animator _animator;
        private RuntimeAnimatorController _nAnimatorCol;
        /// <summary>
        /// Resolves the Animator once and caches it. On that first resolution it also records the
        /// controller to restore later: the Animator's own controller, or the PlayCameraController
        /// resource when it has none.
        /// </summary>
        protected Animator m_Animator
        {
            get
            {
                if (_animator == null)
                {
                    _animator = Owner.GetComponentInChildren<Animator>();
                    if (_animator == null)
                    {
                        _animator = Owner.AddComponent<Animator>();
                    }

                    if (_nAnimatorCol == null)
                    {
                        _nAnimatorCol = _animator.runtimeAnimatorController;
                        if (_nAnimatorCol == null)
                        {
                            _nAnimatorCol = (RuntimeAnimatorController)Resources.Load("PlayCameraController");
                        }
                       
                    }

                    

                  
                }

                return _animator;
            }
        }

        private PlayAnimationAction _animAction;
        /// <summary>
        /// Cached so that repeated calls reuse the same action instance.
        /// </summary>
        protected PlayAnimationAction m_AnimAction
        {
            get
            {
                if (_animAction == null)
                {
                    _animAction = AgentSystemAction.Common.GetAction<PlayAnimationAction>(Owner, true);
                }

                return _animAction;
            }
        }


        /// <summary>
        /// Holds the resId of the last PlayAnimation call. PlayAnimationClip leaves it unchanged,
        /// so after a raw clip is played GetCurPlaying still reports the earlier id.
        /// </summary>
        private string lastPlayAnimResId = string.Empty;
        public AnimationActions(GameObject owner)
            : base(owner)
        {

        }

        public ActionOperation PlayAnimationClip(AnimationClip clip, bool isLoop = false, float weight = 1f, float speed = 1f, bool isMix = true)
        {
            if(!m_Animator)
                return null;

            // resId is cleared because PlayAnimationAction.OnStart uses a non-empty resId before
            // it looks at clip.
            m_AnimAction.GetParam<PlayAnimationAction.Param>().clip = clip;
            m_AnimAction.GetParam<PlayAnimationAction.Param>().resId = string.Empty;
            m_AnimAction.GetParam<PlayAnimationAction.Param>().isLoop = isLoop;
            m_AnimAction.GetParam<PlayAnimationAction.Param>().weight = weight;
            m_AnimAction.GetParam<PlayAnimationAction.Param>().speed = speed;
            m_AnimAction.GetParam<PlayAnimationAction.Param>().isMix = isMix;
            m_AnimAction.GetParam<PlayAnimationAction.Param>().interuptMode = InteruptMode.StopPrev;
            return m_AnimAction.Play();
        }

        public ActionOperation PlayAnimation(string resId, bool isLoop = false, float weight = 1f, float speed = 1f, bool isMix = true)
        {
            if (!m_Animator)
                return null;

            lastPlayAnimResId = resId;
            // clip is cleared so PlayAnimationAction.OnUpdate cannot act on a clip from an earlier
            // call while this resId is still loading; the loaded clip is written back there.
            m_AnimAction.GetParam<PlayAnimationAction.Param>().clip = null;
            m_AnimAction.GetParam<PlayAnimationAction.Param>().resId = resId;
            m_AnimAction.GetParam<PlayAnimationAction.Param>().isLoop = isLoop;
            m_AnimAction.GetParam<PlayAnimationAction.Param>().weight = weight;
            m_AnimAction.GetParam<PlayAnimationAction.Param>().speed = speed;
            m_AnimAction.GetParam<PlayAnimationAction.Param>().isMix = isMix;
            m_AnimAction.GetParam<PlayAnimationAction.Param>().interuptMode = InteruptMode.StopPrev;
            return m_AnimAction.Play();
        }

        public void StopAnimation()
        {
            m_AnimAction.Stop();
        }

        /// <summary>
        /// Poses the model at time seconds into clip without playing it. The Animator is disabled
        /// first so its own evaluation does not overwrite the sampled pose; PlayAnimationAction
        /// re-enables it on the next play.
        /// </summary>
        public void SampleAnimationClip(AnimationClip clip, float time)
        {
            if (m_Animator != null)
            {
                m_Animator.enabled = false;
            }

            // Puts back the controller that the getter remembered, if the Animator has lost its
            // controller.
            if (m_Animator.runtimeAnimatorController == null)
            {
                m_Animator.runtimeAnimatorController = _nAnimatorCol;
            }

            clip.SampleAnimation(_animator.gameObject, time);
        }

        public string GetCurPlaying()
        {
            return lastPlayAnimResId;
        }

      
    }
}

/*
 * Runs an animation as an asynchronous action through the owner's AnimationPlayer. The clip comes
 * either directly or from loading a resId through ResFactory, and _lastPlayState gates every start
 * so a load that finishes after OnStop is discarded. OnUpdate watches the player and either
 * restarts the clip for looping or ends the action. OnStop clears the flag and stops the player's
 * graph.
 */
using AgentSystemAction;
using UnityEngine;
using GarreLor;

namespace ActionSystemCommon
{

    public class PlayAnimationAction : GOAsyncActionBase
    {
        public AnimationPlayer animAction;
        private Animator m_Animator;

        private bool _lastPlayState = false;
        public class Param : ParamBase
        {
            public string resId;
            public AnimationClip clip;
            public bool isLoop;
            public float weight = 1f;
            public float speed = 1f;
            public bool isMix = true;
        }

        private Param m_Param { get { return GetParam<Param>(); } }

        public PlayAnimationAction(GameObject owner)
            : base(owner)
        {
            // The Animator is ensured before the AnimationPlayer is added, because
            // AnimationPlayer.Awake runs during AddComponent on an active object, looks for an
            // Animator in children, and destroys itself if none exists.
            m_Animator = owner.GetComponentInChildren<Animator>();
            if (m_Animator == null)
            {
                m_Animator = owner.AddComponent<Animator>();
            }

            if (animAction == null)
            {
                animAction = owner.GetComponent<AnimationPlayer>();
                if (animAction == null)
                {
                    animAction = owner.AddComponent<AnimationPlayer>();
                }
            }



        }

        protected override void OnStart()
        {
            base.OnStart();

            if (!string.IsNullOrEmpty(m_Param.resId))
            {
                _lastPlayState = true;
                PlayAnimation(m_Param.resId, m_Param.weight, m_Param.speed, m_Param.isMix);
            }
            else if (m_Param.clip != null)
            {
                _lastPlayState = true;
                PlayAnimationClip(m_Param.clip, m_Param.weight, m_Param.speed, m_Param.isMix);
            }
        }

        /// <summary>
        /// Resolves the asset file first, then loads it as an Animation; the clip is played only
        /// when the load callback arrives.
        /// </summary>
        private void PlayAnimation(string resId, float weight = 1f, float speed = 1f, bool isMix = true)
        {
            ResFactory.Instance.GetAssetFile(resId, x =>
            {
                ResFactory.Instance.LoadRes(LoaderResType.Animation, resId, baseData =>
                {
                    AnimationClip clip = baseData.Get() as AnimationClip;
                    PlayAnimationClip(clip, weight, speed, isMix);
                }, null, false, "");
            }, null, false, "");
        }

        private void PlayAnimationClip(AnimationClip clip, float weight = 1f, float speed = 1f, bool isMix = true)
        {
            // Set by OnStart and cleared by OnStop, so a load callback that arrives after stopping
            // does nothing.
            if (!_lastPlayState) return;
            // Re-enables an Animator that AnimationActions.SampleAnimationClip disabled.
            if (m_Animator != null && !m_Animator.isActiveAndEnabled)
            {
                m_Animator.enabled = true;
            }

            if (animAction == null)
            {
                animAction = Owner.GetComponent<AnimationPlayer>();
                if (animAction == null)
                {
                    animAction = Owner.AddComponent<AnimationPlayer>();
                }
            }

            // Stores the loaded clip so OnUpdate can tell that a clip is present and replay it.
            m_Param.clip = clip;

            animAction.Play(clip, speed, isMix);
        }

        protected internal override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);

            // AnimationPlayer reports not playing once a clip's average duration has elapsed. A
            // looping replay restarts at speed 1 without a crossfade; otherwise the action ends.
            if (animAction != null && _lastPlayState && !animAction.IsPlaying() && m_Param.clip != null)
            {
                if (m_Param.isLoop)
                    PlayAnimationClip(m_Param.clip, m_Param.weight, 1f, false);
                else
                    Status = ActionStatus.Stop;
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            Debug.Log("Begin Stop Animation");
            _lastPlayState = false;
            if (animAction != null)
            {
                Debug.Log("Stop Animation!");
                animAction.Stop();
            }
        }


    }
}

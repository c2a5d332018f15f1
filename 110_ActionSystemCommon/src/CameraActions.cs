/*
 * Facade that sets parameters on cached blur and shake actions for the owner and starts them.
 * Fading in drives the blur toward radius 500 and fading out toward 0, each over the given seconds
 * and each with its own endfilter value.
 */
using AgentSystemAction;
using UnityEngine;

namespace ActionSystemCommon
{
    public class CameraActions : BaseAction, ICameraActions
    {
        private ScreenBlurAction _blurAction;
        /// <summary>
        /// Fetched once and reused, so consecutive fades drive the same action instance and
        /// overwrite its mParam.
        /// </summary>
        protected ScreenBlurAction mBlurAction
        {
            get
            {
                if(_blurAction == null)
                {
                    _blurAction = AgentSystemAction.Common.GetAction<ScreenBlurAction>(Owner, true);
                }

                return _blurAction;
            }
        }

        private CameraShakeAction _shakeAction;
        protected CameraShakeAction mShakeAction
        {
            get
            {
                if(_shakeAction == null)
                {
                    _shakeAction = AgentSystemAction.Common.GetAction<CameraShakeAction>(Owner, true);
                }

                return _shakeAction;
            }
        }



        public CameraActions(GameObject owner)
            : base(owner)
        {

        }

        public ActionOperation FadeInBlur(float fadeTime)
        {
            mBlurAction.mParam.radius = 500f;
            mBlurAction.mParam.duration = fadeTime;
            mBlurAction.mParam.endfilter = 2;
            return mBlurAction.Play();
        }

        public ActionOperation FadeOutBlur(float fadeTime)
        {
            mBlurAction.mParam.radius = 0f;
            mBlurAction.mParam.duration = fadeTime;
            mBlurAction.mParam.endfilter = 1;
            return mBlurAction.Play();
        }

        /// <summary>
        /// amount and duration are passed to the shake action unchanged; no range is enforced here.
        /// </summary>
        public ActionOperation Shake(float amount, float duration)
        {
            mShakeAction.mParam.shakeAmount = amount;
            mShakeAction.mParam.shakeDuration = duration;
            return mShakeAction.Play();
        }
    }
}

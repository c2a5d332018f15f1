using System.Collections;
using AgentSystemAction;
using UnityEngine;

namespace ActionSystemCommon
{
    /// <summary>
    /// Fades the screen blur of the owner's camera to mParam.radius over mParam.duration, and ends on the blur
    /// filter mParam.endfilter (CameraActions: 2 after a fade-in, 1 after a fade-out). The blur is the camera's
    /// post effect: radius and filter are what it draws with.
    /// </summary>
    public class ScreenBlurAction : BaseCameraAction
    {
        public class Param : ParamBase
        {
            public float radius;
            public float duration;
            public int endfilter;
        }

        public Param mParam { get { return GetParam<Param>(); } }

        /// <summary>The blur radius drawn now.</summary>
        public float radius;

        /// <summary>The blur filter drawn now.</summary>
        public int filter;

        public ScreenBlurAction(GameObject owner)
            : base(owner)
        {
        }

        protected override void OnStart()
        {
            base.OnStart();
            RunActionCoroutine(Fade(radius, mParam.radius, mParam.duration));
        }

        private IEnumerator Fade(float from, float to, float duration)
        {
            float time = 0f;
            while (time < duration)
            {
                radius = Mathf.Lerp(from, to, time / duration);
                yield return null;
                time += Time.deltaTime;
            }
            radius = to;
            filter = mParam.endfilter;
        }
    }
}

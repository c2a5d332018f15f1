using System.Collections;
using AgentSystemAction;
using UnityEngine;

namespace ActionSystemCommon
{
    /// <summary>
    /// Shakes the owner's camera: each frame for mParam.shakeDuration its local position is offset at random by up
    /// to mParam.shakeAmount, then it is put back where it was.
    /// </summary>
    public class CameraShakeAction : BaseCameraAction
    {
        public class Param : ParamBase
        {
            public float shakeAmount;
            public float shakeDuration;
        }

        public Param mParam { get { return GetParam<Param>(); } }

        public CameraShakeAction(GameObject owner)
            : base(owner)
        {
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (mCamera == null)
            {
                Debug.LogWarning("CameraShakeAction: no camera to shake");
                return;
            }
            RunActionCoroutine(Shake(mCamera.transform, mParam.shakeAmount, mParam.shakeDuration));
        }

        private IEnumerator Shake(Transform target, float amount, float duration)
        {
            Vector3 origin = target.localPosition;
            float time = 0f;
            while (time < duration)
            {
                target.localPosition = origin + new Vector3(Random.Range(-amount, amount), Random.Range(-amount, amount), Random.Range(-amount, amount));
                yield return null;
                time += Time.deltaTime;
            }
            target.localPosition = origin;
        }
    }
}

/*
 * Base for camera actions: targets an enabled Camera under the owner, falling back to Camera.main
 * when none is found or it is disabled.
 */
using AgentSystemAction;
using UnityEngine;

namespace ActionSystemCommon
{
    public abstract class BaseCameraAction : GOAsyncActionBase
    {
        protected Camera mCamera;
        public BaseCameraAction(GameObject owner)
            : base(owner)
        {
            mCamera = owner.GetComponentInChildren<Camera>(false);
            if (mCamera == null || !mCamera.enabled)
            {
                mCamera = Camera.main;
            }
        }
    }
}

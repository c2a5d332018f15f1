using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// Base of the 3D handles that turn their object about its vertical axis.
    /// </summary>
    public abstract class RotateCtrlBase : TransformCtrlBase
    {
        protected readonly YRotateHandle rotateHandle = new YRotateHandle();

        public override void OnLButtonDownHandle()
        {
            rotateHandle.OnLButtonDown();
        }

        public override void OnLButtonUpHandle()
        {
            rotateHandle.OnLButtonUp();
        }

        protected override void Update()
        {
            base.Update();
            rotateHandle.Update(objTarget);
        }

        public override void DestroyHandle()
        {
            rotateHandle.Destroy();
        }
    }
}

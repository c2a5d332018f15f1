using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// The default 3D handle of a scene object: its position up line, and the rotate handle
    /// (PositionCtrl prefab) that turns it about its vertical axis when shown.
    /// </summary>
    public class PositionAndYRotationCtrl : TransformCtrlBase
    {
        private readonly PositionCtrl _posUpCtrl = new PositionCtrl();
        private readonly YRotateHandle _rotateHandle = new YRotateHandle();
        private bool _rotateVisible = true;

        public PositionCtrl PosUpCtrl
        {
            get { return _posUpCtrl; }
        }

        public override void SetSingleObjTarget(Transform so)
        {
            base.SetSingleObjTarget(so);
            _posUpCtrl.SetTarget(so);
            _rotateHandle.Create(Configuration.PFB_PositionCtrl, so);
            _rotateHandle.SetVisible(_rotateVisible);
        }

        public void SetRotateVisible(bool visible)
        {
            _rotateVisible = visible;
            _rotateHandle.SetVisible(visible);
        }

        public override void OnLButtonDownHandle()
        {
            _rotateHandle.OnLButtonDown();
        }

        public override void OnLButtonUpHandle()
        {
            _rotateHandle.OnLButtonUp();
        }

        protected override void Update()
        {
            base.Update();
            _rotateHandle.Update(objTarget);
            _posUpCtrl.UpdateLine();
        }

        public override void DestroyHandle()
        {
            _rotateHandle.Destroy();
        }
    }
}

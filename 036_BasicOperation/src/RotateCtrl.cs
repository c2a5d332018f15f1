using UnityEngine;

namespace BasicOperation
{
    /// <summary>
    /// The 3D rotate-around handle (RotAroundCtrl) of a scene object.
    /// </summary>
    public class RotateCtrl : RotateCtrlBase
    {
        public override void SetSingleObjTarget(Transform so)
        {
            base.SetSingleObjTarget(so);
            rotateHandle.Create(Configuration.PFB_RotAroundCtrl, so);
        }
    }
}

/*
 * Each LateUpdate copies the main camera's rotation onto this object so it faces the same way. The
 * camera transform is looked up once available, and nothing happens while there is none.
 */
using UnityEngine;

namespace PriviZo.ThreeDChart
{
    public class SameRotationWidthCamera : MonoBehaviour
    {
        private Transform _cameraTran;
        private Transform _tran;

        private void OnEnable() {
            _tran = transform;
        }

        private void LateUpdate()
        {
            if (this._cameraTran == null)
            {
                if (CameraManager.MainCamera == null)
                {
                    return;
                }
                this._cameraTran = CameraManager.MainCamera.transform;
            }
            this._tran.rotation = this._cameraTran.rotation;
        }
    }
}

/*
 * Moves a UI handle around a circle to follow the mouse's angle about a centre point, turning it
 * to match. OnMouseDown stores the handle and an angle offset measured at the press; OnFollowMouse
 * places the handle radius units from centerPos at the mouse angle minus that offset; OnFollowEnd
 * clears only its rotation. centerPos, radius and offset must be set before the press.
 */
using UnityEngine;
namespace BasicOperation
{
    public class RotateZHandleFollowMouse : IHandleFollowMouse
    {
        public Vector2 centerPos { get; set; }
        public float radius { get; set; }
        public Vector2 offset { get; set; }

        private RectTransform _followTran = null;
        private Vector2 _tempCenterPos = Vector2.zero;
        private float _offsetAngle = 0f;

        public void OnMouseDown(RectTransform followTran)
        {
            _followTran = followTran;
            // Centre used for measuring the mouse angle; offset shifts it from centerPos, around
            // which the handle is placed.
            _tempCenterPos = centerPos - offset;
            _offsetAngle = GetAngle();
            // The press angle is kept only within 10 degrees of the top or exactly at 180;
            // anywhere else it is reset to 0.
            if ((_offsetAngle > 10f && _offsetAngle < 180f) || (_offsetAngle > 180f && _offsetAngle < 350f))
            {//物体的位置有问题，这两个方位需要特殊处理
                _offsetAngle = 0f;
            }
        }

        public void OnFollowMouse()
        {
            float angle = GetAngle() - _offsetAngle;
            float x = radius * Mathf.Sin(angle * Mathf.Deg2Rad);
            float y = radius * Mathf.Cos(angle * Mathf.Deg2Rad);
            
            _followTran.anchoredPosition = new Vector2(x, y) + centerPos;
            _followTran.localEulerAngles = new Vector3(0, 0, -angle);
        }

        public void OnFollowEnd()
        {
            if (_followTran != null)
            {
                _followTran.localEulerAngles = new Vector3(0, 0, 0f);
            }
        }
        
        /// <summary>
        /// Clockwise angle from screen up to the mouse, 0 to 360: a mouse directly right of the
        /// centre gives 90, directly left gives 270.
        /// </summary>
        private float GetAngle()
        {
            Vector2 mousePostion = Input.mousePosition;
            float angle = Vector2.Angle(Vector2.up, mousePostion - _tempCenterPos);
            if (mousePostion.x < _tempCenterPos.x)
            {
                angle = 360 - angle;
            }
            return angle;
        }
    }
}

/*
 * Drags a UI handle vertically with the mouse: OnMouseDown records the handle, its anchored
 * position and the mouse; OnFollowMouse offsets the start y by the vertical mouse travel with x
 * fixed; OnFollowEnd restores the start position. OnMouseDown must come before OnFollowMouse.
 */
using UnityEngine;

namespace BasicOperation
{
    public class RotateXHandleFollowMouse : IHandleFollowMouse
    {
        private RectTransform _followTran = null;
        private Vector2 origianlPosition = Vector2.zero;
        //鼠标落下坐标
        private Vector3 _mousePosition = Vector3.zero;

        public void OnMouseDown(RectTransform followTran)
        {
            _followTran = followTran;
            origianlPosition = followTran.anchoredPosition;
            _mousePosition = Input.mousePosition;
        }

        public void OnFollowMouse()
        {
            _followTran.anchoredPosition = new Vector2(origianlPosition.x, Input.mousePosition.y - _mousePosition.y + origianlPosition.y);
        }

        public void OnFollowEnd()
        {
            if (_followTran != null)
            {
                _followTran.anchoredPosition = origianlPosition;
            }
        }
    }
}

/*
 * Drags a UI handle horizontally with the mouse: OnMouseDown records the handle, its anchored
 * position and the mouse; OnFollowMouse offsets the start x by the horizontal mouse travel with y
 * fixed; OnFollowEnd restores the start position. OnMouseDown must come before OnFollowMouse.
 */
using UnityEngine;
namespace BasicOperation
{
    public class RotateYHandleFollowMouse : IHandleFollowMouse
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
            _followTran.anchoredPosition = new Vector2(origianlPosition.x + (Input.mousePosition.x - _mousePosition.x), origianlPosition.y);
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

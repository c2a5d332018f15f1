/*
 * Drags a UI handle up and down with the mouse: OnMouseDown stores the handle, its anchored
 * position and the mouse position, OnFollowMouse adds the vertical mouse travel to the start y
 * with x fixed (start 50, mouse up 30 gives 80), and OnFollowEnd puts it back. OnMouseDown must
 * run first.
 */
using UnityEngine;
namespace BasicOperation
{
    public class MoveZHandleFollowMouse : IHandleFollowMouse
    {
        private RectTransform _followTran = null;
        /// <summary>原始坐标</summary>
        private Vector2 origianlPosition = Vector2.zero;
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

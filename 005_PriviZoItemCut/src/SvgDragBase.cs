/*
 * Drives the resize of an already placed shape through its gizmo balls. BeginDrag caches the
 * module's selected instance and raises IsDrag. Each OnDrag refreshes that cached instance, and
 * for line shapes it first feeds ArrowsLineBaseItem the quadrant and endpoints. OnEndDrag lowers
 * IsDrag and refreshes once more.
 */
using ArrowsLineBaseItem = PriviZo.ShapeComponent.ArrowsLineBaseItem;
using SVGImporter;
using UnityEngine;

namespace PriviZo.ItemCut
{
    internal class SvgDragBase : IGizmosDrag
    {
        /// <summary>
        /// 箭头和线 落于象限
        /// </summary>
        private eQuadrant _dragEndQuadrant;
        /// <summary>
        /// 开始拖拽屏幕坐标点
        /// </summary>
        private Vector2 _startScreenPos;
        /// <summary>
        /// 结束拖拽屏幕坐标点
        /// </summary>
        private Vector2 _endScreenPos;
        /// <summary>
        /// 绘制gizmo的start点
        /// </summary>
        private Vector3 _reverseGizmo;
        /// <summary>
        /// 拖拽的gizmo点
        /// </summary>
        private Vector3 _dragGizmo;

        private CutItemShape2D _selectInstance;
        /// <summary>
        /// 开始拖拽
        /// </summary>
        /// <param name="mousePosition">鼠标所在屏幕位置</param>
        public virtual void BeginDrag(Vector3 mousePosition)
        {
            // The instance is captured here, so a drag keeps acting on it even if the module's
            // selection changes mid-drag.
            _selectInstance = CutShapeModule.Instance.CurrentSelectedItemInstance;
            Shape2DManager.Instance.IsDrag = true;
        }

        public void OnDrag(Vector3 mousePosition, GizmoOpDirection curScaleBallIndex, Vector3 reverseGizmo, Vector3 dragGizmo)
        {
            if (_selectInstance != null)
            {
                // A drag on the UpperCenter ball only refreshes the item and skips the quadrant
                // work.
                if (curScaleBallIndex == GizmoOpDirection.UpperCenter)//上中点
                {
                    _selectInstance.Fresh(true);
                    return;
                }

                // The start point is the reverse gizmo projected to screen pixels through
                // Camera.main.
                _startScreenPos = Camera.main.WorldToScreenPoint(reverseGizmo);
                _reverseGizmo = reverseGizmo;
                _dragGizmo = dragGizmo;
                _endScreenPos = new Vector2(mousePosition.x, mousePosition.y); ;
                // A pointer still in the same whole pixel as the reverse gizmo changes nothing.
                if ((int)_startScreenPos.x == (int)_endScreenPos.x && (int)_startScreenPos.y == (int)_endScreenPos.y)
                {
                    return;
                }
                if (_selectInstance.ItemDataShape2D.CurrentGroup == ShapeTypeGroup.Line)//线段
                {
                    // The boundaries are split so each axis case falls in exactly one quadrant.
                    // From (100, 100), the point (100, 150) is first, (80, 100) is second, (100,
                    // 60) is third and (120, 100) is fourth.
                    if (_startScreenPos.x <= _endScreenPos.x && _startScreenPos.y < _endScreenPos.y)
                    {
                        _dragEndQuadrant = eQuadrant.eQuadrantFirst;
                    }
                    else if (_startScreenPos.x > _endScreenPos.x && _startScreenPos.y <= _endScreenPos.y)
                    {
                        _dragEndQuadrant = eQuadrant.eQuadrantSecend;
                    }
                    else if (_startScreenPos.x >= _endScreenPos.x && _startScreenPos.y > _endScreenPos.y)
                    {
                        _dragEndQuadrant = eQuadrant.eQuadrantThird;
                    }
                    else if (_startScreenPos.x < _endScreenPos.x && _startScreenPos.y >= _endScreenPos.y)
                    {
                        _dragEndQuadrant = eQuadrant.eQuadrantForth;
                    }

                    var baselineItem = _selectInstance.CurrentType as ArrowsLineBaseItem;
                    // Unlike insertion, this call passes the real reverse and dragged gizmo
                    // positions.
                    baselineItem.PreUpdate((PriviZo.ShapeComponent.eQuadrant)_dragEndQuadrant, this._startScreenPos, this._endScreenPos, _reverseGizmo, _dragGizmo);
                    baselineItem.Update(false, false);

                }
                _selectInstance.Fresh(true);
            }
        }

        public virtual void OnEndDrag(GizmoOpDirection curScaleBallIndex)
        {
            // IsDrag is lowered even when no instance was captured.
            Shape2DManager.Instance.IsDrag = false;
            if (_selectInstance != null)
            {
                _selectInstance.Fresh(true);
            }
        }
    }
}

/*
 * Handles dragging a gizmo handle of a shape already selected in ShapeModule. BeginDrag captures
 * the selected instance and sets Shape2DManager's drag flag; OnDrag then works on that captured
 * instance, and OnEndDrag clears the flag and refreshes it. For the UpperCenter handle a drag only
 * refreshes the shape. For other handles the reverse gizmo's screen position is the start point
 * and the pointer is the end point. Line shapes also get a quadrant and both gizmo world positions
 * before updating. OnDrag does nothing until a BeginDrag has captured a selection.
 */
using UnityEngine;
using SVGImporter;

namespace PriviZo.ShapeComponent
{
    /// <summary>
    /// 拖动操作
    /// </summary>
    class SvgDragBase : IGizmosDrag
    {
        private eQuadrant _dragEndQuadrant;      //象限
        private Vector2 _startScreenPos;          //开始位置的屏幕坐标
        private Vector2 _endScreenPos;            //结束位置的屏幕坐标
        private Vector3 _reverseGizmo;           //反方向的操作点
        private Vector3 _dragGizmo;              //拖拽的操作点
        /// <summary>
        /// Set by each BeginDrag and kept after OnEndDrag, so a later OnDrag without a new
        /// BeginDrag still acts on this instance.
        /// </summary>
        private ItemShape2D _selectInstance;     //选择目标
        public SvgDragBase()
        {
        }

        /// <summary>
        /// 开始拖拽
        /// </summary>
        /// <param name="mousePosition"></param>
        public virtual void BeginDrag(Vector3 mousePosition)
        {
            _selectInstance = ShapeModule.Instance.CurrentSelectedItemInstance;
            Shape2DManager.Instance.IsDrag = true;
        }
        /// <summary>
        /// 拖拽
        /// </summary>
        /// <param name="mousePosition"></param>
        public void OnDrag(Vector3 mousePosition, GizmoOpDirection curScaleBallIndex, Vector3 reverseGizmo, Vector3 dragGizmo)
        {
            if (_selectInstance != null)
            {
                if (curScaleBallIndex == GizmoOpDirection.UpperCenter)
                {
                    _selectInstance.Fresh(true);
                }
                else
                {
                    // Projection through Camera.main drops the depth, keeping only screen x and y.
                    _startScreenPos = Camera.main.WorldToScreenPoint(reverseGizmo);
                    _reverseGizmo = reverseGizmo;
                    _dragGizmo = dragGizmo;
                    _endScreenPos = new Vector2(mousePosition.x, mousePosition.y);
					
					// Positions in the same whole pixel after truncation count as no movement, so
					// the item is neither updated nor refreshed.
					if ((int)_startScreenPos.x == (int)_endScreenPos.x && (int)_startScreenPos.y == (int)_endScreenPos.y)
                            return;
						
                    if (_selectInstance.ItemDataShape2D.CurrentGroup == ShapeTypeGroup.Lines)
                    {
                        // The boundaries are inclusive, so axis-aligned drags also land in a
                        // quadrant: straight up goes to the first, straight left to the second,
                        // straight down to the third and straight right to the fourth.
                        if (_startScreenPos.x <= _endScreenPos.x && _startScreenPos.y < _endScreenPos.y)//第1象限
                        {
                            _dragEndQuadrant = eQuadrant.eQuadrantFirst;
                        }
                        else if (_startScreenPos.x > _endScreenPos.x && _startScreenPos.y <= _endScreenPos.y) //第2象限
                        {
                            _dragEndQuadrant = eQuadrant.eQuadrantSecend;
                        }
                        else if (_startScreenPos.x >= _endScreenPos.x && _startScreenPos.y > _endScreenPos.y)  //第3象限
                        {
                            _dragEndQuadrant = eQuadrant.eQuadrantThird; 
                        }
                        else if (_startScreenPos.x < _endScreenPos.x && _startScreenPos.y >= _endScreenPos.y) //第4象限
                        {
                            _dragEndQuadrant = eQuadrant.eQuadrantForth;
                        }
                        
                        ArrowsLineBaseItem arrowsBaseItem = _selectInstance.CurrentType as ArrowsLineBaseItem;
                        arrowsBaseItem.PreUpdate(_dragEndQuadrant, _startScreenPos, _endScreenPos,_reverseGizmo, _dragGizmo);
                        arrowsBaseItem.Update(false, false);
                    }

                    _selectInstance.Fresh(true);
                }
            }
        }

        /// <summary>
        /// 拖拽结束
        /// </summary>
        public virtual void OnEndDrag(GizmoOpDirection curScaleBallIndex)
        {
            // The flag is cleared even without a selection; the refresh runs only when one was
            // captured.
            Shape2DManager.Instance.IsDrag = false;
            if(_selectInstance != null)
            {
                _selectInstance.Fresh(true);
            }
        }

    }


}

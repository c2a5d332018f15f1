/*
 * Places a newly inserted shape at the pointer and then sizes it by dragging, for line shapes and
 * for rectangle-like shapes selected in Shape2DManager. SetCamera must come first, because
 * placement and scaling convert between screen, viewport and world space through that camera. A
 * click or the first OnBeginDrag records the start screen point and moves the root there. Each
 * OnDrag then records the end point and classifies the drag direction against the start. It keeps
 * the root's left and top edges anchored while the right and bottom edges follow the pointer's hit
 * on the shape plane. The cached bounds in _scaleBoundsInfo link placement and the scaling
 * helpers, and OnEndDrag applies the mirroring chosen during the drag and resets for the next
 * insertion.
 */
using UnityEngine;
using SVGImporter;
using System;

namespace PriviZo.ShapeComponent
{
    /// <summary>
    /// Shape拖动
    /// </summary>
    public class ShapeDragBase : IShapeInsertDrag
    {
        /// <summary>
        /// Used for every screen, viewport and world conversion here; it stays null until SetCamera
        /// runs.
        /// </summary>
        private Camera mainCam;
        /// <summary>
        /// Direction of the latest drag that got past the zero-length check; OnEndDrag reads it
        /// after the drag, so it holds whatever OnDrag last set.
        /// </summary>
        private GizmoOpDirection _dragDirction;
        /// <summary>
        /// Screen quadrant of the end point around the start, with y growing upward: first is
        /// up-right, second up-left, third down-left, fourth down-right.
        /// </summary>
        private eQuadrant _dragEndQuadrant;
        /// <summary>
        /// Reset to zero by SetPosition whenever a new start is recorded.
        /// </summary>
        private Vector2 _endScreenPos;
        /// <summary>
        /// True until the current insertion has been placed by a begin; OnBeginDrag clears it and
        /// OnEndDrag sets it again.
        /// </summary>
        private bool _isfirstset = true;
        /// <summary>
        /// Scale-ball positions and size of the root's bounds, refreshed after placement and on
        /// every OnDrag before the scaling helpers index into it.
        /// </summary>
        private BoundsInfo _scaleBoundsInfo;
        private Vector2 _startScreenPos;

        /// <summary>
        /// 设置摄像机
        /// </summary>
        /// <param name="cam"></param>
        public void SetCamera(Camera cam)
        {
            // Must run before any other method here, since placement and drag handling dereference
            // mainCam.
            mainCam = cam;
        }

        /// <summary>
        /// 开始拖拽
        /// </summary>
        /// <param name="startpoint"></param>
        public void OnBeginDrag(Vector3 startpoint)
        {
            // Only the first begin of an insertion moves the shape, so a repeated begin before
            // OnEndDrag keeps the earlier placement.
            if(_isfirstset)
            {
                SetPosition(startpoint);
                _isfirstset = false;
                // Items in the Lines group are treated as ArrowsLineBaseItem and updated at the
                // start point with both flags true.
                if (Shape2DManager.Instance.CurrentSelect.ItemDataShape2D.CurrentGroup == ShapeTypeGroup.Lines)
                {
                    ArrowsLineBaseItem arrowsBaseItem = Shape2DManager.Instance.CurrentSelect.CurrentType as ArrowsLineBaseItem;
                    arrowsBaseItem.Update(true, true);
                }
            }

            // Set on every begin, whether or not placement ran.
            Shape2DManager.Instance.IsDrag = true;
        }
        /// <summary>
        /// 拖拽
        /// </summary>
        /// <param name="endPoint"></param>
        public void OnDrag(Vector3 endPoint)
        {
            // Without a selection nothing is recorded, so start point and direction stay as they
            // were.
            if (Shape2DManager.Instance.CurrentSelect == null)
                return;
            var curShapeItem = Shape2DManager.Instance.CurrentSelect;
            SVGAssetNew temp2 = curShapeItem.CurrentType.SvgAssets as SVGAssetNew;

            // In drag mode SetPosition only stores endPoint as _endScreenPos; the shape is not
            // moved here.
            SetPosition(endPoint, true);
            // A zero-length drag stops before classification, leaving the previous direction and
            // size unchanged.
            if (_startScreenPos == _endScreenPos)return;

            // The eight cases are tested in order and the first match wins: start (100.2, 50) to
            // end (100.7, 80) gives UpperRight, while (100.7, 50) to (100.2, 80) fails the first
            // test, matches the truncated x test and gives UpperCenter. Start (100, 100) to end
            // (150, 60) gives LowerRight in the fourth quadrant.
            if(_startScreenPos.x < _endScreenPos.x && _startScreenPos.y <_endScreenPos.y)//第1象限
            {
                _dragEndQuadrant = eQuadrant.eQuadrantFirst;
                _dragDirction = GizmoOpDirection.UpperRight;
            }
            else if ((int)_startScreenPos.x == (int)_endScreenPos.x && _startScreenPos.y < _endScreenPos.y)
            {
                _dragEndQuadrant = eQuadrant.eQuadrantFirst;
                _dragDirction = GizmoOpDirection.UpperCenter;
            }
            else if (_startScreenPos.x > _endScreenPos.x && _startScreenPos.y < _endScreenPos.y) //第2象限
            {
                _dragEndQuadrant = eQuadrant.eQuadrantSecend;
                _dragDirction = GizmoOpDirection.UpperLeft;
            }
            else if (_startScreenPos.x > _endScreenPos.x && (int)_startScreenPos.y == (int)_endScreenPos.y)
            {
                _dragEndQuadrant = eQuadrant.eQuadrantSecend;
                _dragDirction = GizmoOpDirection.MiddleLeft;
            }
            else if (_startScreenPos.x > _endScreenPos.x && _startScreenPos.y > _endScreenPos.y) //第3象限
            {
                _dragEndQuadrant = eQuadrant.eQuadrantThird;
                _dragDirction = GizmoOpDirection.LowerLeft;
            }
            else if ((int)_startScreenPos.x == (int)_endScreenPos.x && _startScreenPos.y > _endScreenPos.y)
            {
                _dragEndQuadrant = eQuadrant.eQuadrantThird;
                _dragDirction = GizmoOpDirection.LowerCenter;
            }
            else if (_startScreenPos.x < _endScreenPos.x && _startScreenPos.y > _endScreenPos.y) //第4象限
            {
                _dragEndQuadrant = eQuadrant.eQuadrantForth;
                _dragDirction = GizmoOpDirection.LowerRight;
            }
            else if (_startScreenPos.x < _endScreenPos.x && (int)_startScreenPos.y == (int)_endScreenPos.y) //第4象限
            {
                _dragEndQuadrant = eQuadrant.eQuadrantForth;
                _dragDirction = GizmoOpDirection.MiddleRight;
            }

            // Bounds are read from the root's current RectTransform before scaling, so the helpers
            // index fresh scale-ball positions.
            GameObject m_svgObject = Shape2DManager.Instance.CurrentSelect.Root;
            RectTransform rectTransform = m_svgObject.GetComponent<RectTransform>();
            _scaleBoundsInfo = MeshHelper.CalcScalePoints(rectTransform);
            // The hit point comes from the live Input.mousePosition rather than from endPoint.
            Ray ray = mainCam.ScreenPointToRay(Input.mousePosition);

            Vector3 inter;
            Vector3 dir = rectTransform.forward;
            // The normal is flipped when it faces the camera so that it points along the camera's
            // forward; the plane through the root's position is the same either way.
            if (Vector3.Dot(mainCam.transform.forward, dir) < 0)
            {
                dir = -dir;
            }
            MathfHelper.CalPlaneLineIntersectPoint(dir, rectTransform.position, ray.direction, ray.origin, out inter);
            float endDotValue;

            // Scaling runs only when the offset from ray origin to hit point has a positive dot
            // product with the ray direction. The Vector3 arguments convert to Vector2 here, so
            // only their x and y components count.
            if (Vector2.Dot(inter - ray.origin, ray.direction) > 0)
            {
                Vector3 scaleTargetPosition = rectTransform.position;
                Vector3 upDireciton = rectTransform.up;
                // leftDirection holds the negated up vector, so it points down the shape and
                // serves as the vertical drag direction.
                Vector3 leftDirection = -upDireciton;
                Vector3 rightDireciton = rectTransform.right;

                // Horizontal scaling anchors the MiddleLeft scale ball and vertical scaling
                // anchors UpperCenter. The horizontal step does not refresh _scaleBoundsInfo, so
                // the vertical step reads the bounds as they were before the width changed.
                ScaleByHorizontal(rectTransform.gameObject, inter, scaleTargetPosition, upDireciton, rightDireciton, GizmoOpDirection.MiddleLeft, true);
                ScaleByVertical(rectTransform.gameObject, inter, scaleTargetPosition, leftDirection, rightDireciton, GizmoOpDirection.UpperCenter, true);
            }
			
            
            // Non-line shapes are treated as SimilarRectBaseShapeItem. MiddleLeft and LowerLeft
            // set NeedFlip to X, UpperCenter and UpperRight set Y, and UpperLeft sets XY.
            // LowerRight, LowerCenter and MiddleRight leave NeedFlip untouched.
            if (Shape2DManager.Instance.CurrentSelect.ItemDataShape2D.CurrentGroup != ShapeTypeGroup.Lines)
            {
                SimilarRectBaseShapeItem similarRectBaseItem = Shape2DManager.Instance.CurrentSelect.CurrentType as SimilarRectBaseShapeItem;
                if (_dragDirction == GizmoOpDirection.MiddleLeft || _dragDirction == GizmoOpDirection.LowerLeft)//同相似图形左镜像
                {
                    similarRectBaseItem.NeedFlip = eTransfromType.eTransAxisX;
                }
                if (_dragDirction == GizmoOpDirection.UpperCenter || _dragDirction == GizmoOpDirection.UpperRight)//同相似图形下镜像
                {
                    similarRectBaseItem.NeedFlip = eTransfromType.eTransAxisY;
                }
                if (_dragDirction == GizmoOpDirection.UpperLeft)//同相似图形左下镜像
                {
                    similarRectBaseItem.NeedFlip = eTransfromType.eTransAxisXY;
                }
            }
           
           

            endDotValue = 0;
            
            // The item is refreshed and the bounds re-read after scaling, so the line update below
            // and the next OnDrag see the new size.
            curShapeItem.Fresh(true);
            CalcSelectObjBounds();

            // Line shapes take their geometry from the quadrant and the start and end screen
            // points; the two gizmo positions are passed as zero vectors on this insertion path.
            if (Shape2DManager.Instance.CurrentSelect.ItemDataShape2D.CurrentGroup == ShapeTypeGroup.Lines)
            {
                ArrowsLineBaseItem arrowsBaseItem = Shape2DManager.Instance.CurrentSelect.CurrentType as ArrowsLineBaseItem;
                arrowsBaseItem.PreUpdate(_dragEndQuadrant, _startScreenPos, _endScreenPos, default(Vector3), default(Vector3));
                arrowsBaseItem.Update(false, false);
            }

        }

        /// <summary>
        /// 结束拖拽
        /// </summary>
        public void OnEndDrag()
        {
            // Resetting the flag lets the next click or begin place a new shape.
            this._isfirstset =  true;
            Shape2DManager.Instance.IsDrag = false;
            // Line shapes finish through their own OnEndDrag; other shapes get the mirror matching
            // the NeedFlip chosen during the drag.
            if (Shape2DManager.Instance.CurrentSelect.ItemDataShape2D.CurrentGroup == ShapeTypeGroup.Lines)
            {
                ArrowsLineBaseItem arrowsBaseItem = Shape2DManager.Instance.CurrentSelect.CurrentType as ArrowsLineBaseItem;
                arrowsBaseItem.OnEndDrag();
            }
            else
            {
                SimilarRectBaseShapeItem similarRectBaseItem = Shape2DManager.Instance.CurrentSelect.CurrentType as SimilarRectBaseShapeItem;
                GameObject m_svgObject = Shape2DManager.Instance.CurrentSelect.Root;

                if (m_svgObject)
                {
                    // The root's localScale is negated on the axes picked by the last drag
                    // direction, with the same direction groups as in OnDrag. A drag that never
                    // moved keeps whatever _dragDirction already held.
                    if (_dragDirction == GizmoOpDirection.MiddleLeft || _dragDirction == GizmoOpDirection.LowerLeft)//同相似图形左镜像
                    {
                        m_svgObject.transform.localScale = new Vector3(-m_svgObject.transform.localScale.x, m_svgObject.transform.localScale.y, m_svgObject.transform.localScale.z);
                    }
                    if (_dragDirction == GizmoOpDirection.UpperCenter || _dragDirction == GizmoOpDirection.UpperRight)//同相似图形下镜像
                    {
                        m_svgObject.transform.localScale = new Vector3(m_svgObject.transform.localScale.x, -m_svgObject.transform.localScale.y, m_svgObject.transform.localScale.z);
                    }
                    if (_dragDirction == GizmoOpDirection.UpperLeft)//同相似图形左下镜像
                    {
                        m_svgObject.transform.localScale = new Vector3(-m_svgObject.transform.localScale.x, -m_svgObject.transform.localScale.y, m_svgObject.transform.localScale.z);
                    }
                }    
            }

            // A final refresh applies the mirrored scale before the cursor-clear event is raised.
            Shape2DManager.Instance.CurrentSelect.Fresh(true);
            ShapeModuleEvent.OnCursorClearAllEventCallBack.Invoke();
        }
        /// <summary>
        /// 鼠标单击插入
        /// </summary>
        /// <param name="insertpoint"></param>
        public void OnMouseClick(Vector3 insertpoint)
        {
            // Clicks before a drag has begun each re-place the shape, since this method does not
            // clear _isfirstset; a click after a begin is ignored.
            if (!_isfirstset) return;
            SetPosition(insertpoint);
            // Line shapes update with the second flag false here, whereas OnBeginDrag passes true
            // for both.
            if (Shape2DManager.Instance.CurrentSelect.ItemDataShape2D.CurrentGroup == ShapeTypeGroup.Lines)
            {
                ArrowsLineBaseItem arrowsBaseItem = Shape2DManager.Instance.CurrentSelect.CurrentType as ArrowsLineBaseItem;
                arrowsBaseItem.Update(true, false);
            }
        }

        /// <summary>
        /// set position in the world space
        /// </summary>
        private Vector3 SetPosition(Vector3 postiont, bool isdrag = false)
        {
            Vector3 vec2mousept;
            // Both modes convert the screen point to viewport space and store it; only non-drag
            // mode moves and resizes the root.
            if (isdrag)
            {
                vec2mousept = mainCam.ScreenToViewportPoint(new Vector3(postiont.x, postiont.y));
                _endScreenPos = new Vector2(postiont.x, postiont.y);
                // A drag end equal to the start returns a zero vector before any world conversion.
                if (_endScreenPos == _startScreenPos)
                    return default(Vector3);
            }
            else
            {
                vec2mousept = mainCam.ScreenToViewportPoint(new Vector3(postiont.x, postiont.y));
                _startScreenPos = new Vector2(postiont.x, postiont.y);
                // Clearing the end point keeps an old drag end from being compared with the new
                // start.
                _endScreenPos = default(Vector2);
            }
            // Taking z from the root's viewport position keeps the shape at its current depth from
            // the camera while x and y follow the pointer.
            Vector3 center = mainCam.WorldToViewportPoint(Shape2DManager.Instance.CurrentSelect.Root.transform.position);
            Vector3 pos = mainCam.ViewportToWorldPoint(new Vector3(vec2mousept.x, vec2mousept.y, center.z));

            if (!isdrag)
            {
                Shape2DManager.Instance.CurrentSelect.Root.transform.position = pos;
                RectTransform trans = Shape2DManager.Instance.CurrentSelect.Root.GetComponent<RectTransform>();

                // Some symbols get a smaller default size. From a 100 by 100 sizeDelta, equalSign
                // becomes 80 by 33, divisionSign 80 by 58, minus 80 by 17, unequalSign 65 by 65,
                // and plusSign and productSign 50 by 50.
                if (Shape2DManager.Instance.CurrentSelect.ItemDataShape2D.CurrentShape == ShapeBasicType.equalSign)
                {
                    trans.sizeDelta = new Vector2(trans.sizeDelta.x * 0.8f, trans.sizeDelta.y * 0.33f);
                }
                else if (Shape2DManager.Instance.CurrentSelect.ItemDataShape2D.CurrentShape == ShapeBasicType.divisionSign)
                {
                    trans.sizeDelta = new Vector2(trans.sizeDelta.x * 0.8f, trans.sizeDelta.y * 0.58f);
                }
                else if (Shape2DManager.Instance.CurrentSelect.ItemDataShape2D.CurrentShape == ShapeBasicType.minus)
                {
                    trans.sizeDelta = new Vector2(trans.sizeDelta.x * 0.8f, trans.sizeDelta.y * 0.17f);
                }
                else if (Shape2DManager.Instance.CurrentSelect.ItemDataShape2D.CurrentShape == ShapeBasicType.unequalSign)
                {
                    trans.sizeDelta = new Vector2(trans.sizeDelta.x * 0.65f, trans.sizeDelta.y * 0.65f);
                }
                else if (Shape2DManager.Instance.CurrentSelect.ItemDataShape2D.CurrentShape == ShapeBasicType.plusSign)
                {
                    trans.sizeDelta = new Vector2(trans.sizeDelta.x * 0.5f, trans.sizeDelta.y * 0.5f);
                }
                else if(Shape2DManager.Instance.CurrentSelect.ItemDataShape2D.CurrentShape == ShapeBasicType.productSign)
                {
                    trans.sizeDelta = new Vector2(trans.sizeDelta.x * 0.5f, trans.sizeDelta.y * 0.5f);
                }
                else if (Shape2DManager.Instance.CurrentSelect.ItemDataShape2D.CurrentShape == ShapeBasicType.leftBrace
                    || Shape2DManager.Instance.CurrentSelect.ItemDataShape2D.CurrentShape == ShapeBasicType.rightBrace)
                {
                    // Braces and square brackets are narrowed through localScale, to 0.08 on x,
                    // instead of through sizeDelta.
                    trans.transform.localScale = new Vector3(0.08f, 1, 1);
                }
                else if (Shape2DManager.Instance.CurrentSelect.ItemDataShape2D.CurrentShape == ShapeBasicType.leftSquareBracket
                || Shape2DManager.Instance.CurrentSelect.ItemDataShape2D.CurrentShape == ShapeBasicType.rightSquareBracket)
                {
                    trans.transform.localScale = new Vector3(0.08f, 1, 1);
                }

                // After sizing, the bounds are read and the root is moved to the point that was
                // their right_down corner. The bounds are then read again because the move made
                // the first reading stale.
                _scaleBoundsInfo = MeshHelper.CalcScalePoints(trans);
                pos = _scaleBoundsInfo.right_down;
                Shape2DManager.Instance.CurrentSelect.Root.transform.position = pos;

                _scaleBoundsInfo = MeshHelper.CalcScalePoints(trans);
            }
            return pos;
        }

        #region 缩放计算
        /// <summary>
        /// 计算选择对象包围盒
        /// </summary>
        private void CalcSelectObjBounds()
        {
            GameObject targetGO = Shape2DManager.Instance.CurrentSelect.Root;
            // Without a root the previous bounds are kept.
            if (targetGO == null) return;
            _scaleBoundsInfo = MeshHelper.CalcScalePoints(targetGO.transform);
        }
        /// <summary>
        /// 通过横向缩放UI
        /// </summary>
        /// <param name="targetGO"></param>
        /// <param name="panelCrossPoint">操作面板交点</param>
        /// <param name="scaleTargetPosition">缩放目标位置</param>
        /// <param name="upDireciton">上方向</param>
        /// <param name="dragDirection">拖动方向</param>
        /// <param name="reverseGizmoOperateDirection">对面方向</param>
        /// <param name="isMulti">所有包围盒</param>
        private void ScaleByHorizontal(GameObject targetGO, Vector3 panelCrossPoint, Vector3 scaleTargetPosition, Vector3 upDireciton, Vector3 dragDirection, GizmoOpDirection reverseGizmoOperateDirection, bool isMulti = true)
        {
            // Turns the hit point into a width ratio for the inner overload. The ratio is the
            // distance from the anchor scale ball to the aligned drag point divided by the current
            // bounds width, so a width of 2 with the point 3 away gives 1.5.
            if (targetGO == null) return;
            //得到拖动的交点
            //目的为了让选中的物体边框线 跟随鼠标位置为矩形边线
            Vector3 mousePoint = MathfHelper.LianZX_JD(scaleTargetPosition, scaleTargetPosition + dragDirection, panelCrossPoint, panelCrossPoint + upDireciton);

            //计算偏移量
            Vector3 reverseVertex = _scaleBoundsInfo.scaleballLocation[(int)reverseGizmoOperateDirection];
            // dotValue is -1 when the drag point lies behind the anchor along dragDirection, that
            // is on the other side of the anchored edge.
            int dotValue = 1;
            if (Vector3.Dot(dragDirection, mousePoint - reverseVertex) < 0)
            {
                dotValue = -1;
            }

            //判断是否反向缩放
            bool prevIsReverse = targetGO.transform.localScale.x < 0;
            // isReverse is true when that side disagrees with the current mirroring: an unmirrored
            // shape (localScale.x at least 0) dragged behind the anchor, or a mirrored one dragged
            // in front of it.
            bool isReverse = prevIsReverse && dotValue >= 0 || !prevIsReverse && dotValue < 0;
            //获取每个方向的增量值
            Vector3 dir = mousePoint - reverseVertex;

            // Here scale is the current bounds width, not a ratio; it becomes the divisor of the
            // ratio passed on.
            float scale = Mathf.Abs(_scaleBoundsInfo.width);
            float mouseDirDis = dir.magnitude;
            float targetDis = Vector3.Distance(scaleTargetPosition, mainCam.transform.position);
            //为了精确度，避免缩放为0，做一下最小值保护
            Vector3[] viewCenterCorners = AppUtility.GetCorners(mainCam, targetDis);
            // The distance is held to at least a thousandth of the span between the first two
            // corners that AppUtility.GetCorners returns at the shape's distance. A span of 10
            // units keeps it at 0.01 or more, so the ratio never reaches zero.
            float minScaleValue = Vector3.Distance(viewCenterCorners[0], viewCenterCorners[1]);
            if (mouseDirDis < minScaleValue * 0.001f)
            {
                mouseDirDis = minScaleValue * 0.001f;
            }
            // A zero width or a side change sends the inner overload down its absolute-size path
            // instead of multiplying the old size.
            bool prevScaleIsZero = Mathf.Approximately(scale, 0);
            if (isReverse)
            {
                prevScaleIsZero = true;
            }

            ScaleByHorizontal(targetGO, isMulti, prevScaleIsZero, (float)dotValue, mouseDirDis / scale, reverseGizmoOperateDirection);
        }
        /// <summary>
        /// 纵向缩放UI
        /// </summary>
        /// <param name="targetGO"></param>
        /// <param name="panelCrossPoint">操作面板交点</param>
        /// <param name="scaleTargetPosition">缩放目标位置</param>
        /// <param name="dragDirection">拖动方向</param>
        /// <param name="rightDireciton">右方向</param>
        /// <param name="reverseGizmoOperateDirection">对面方向</param>
        /// <param name="isMulti">所有包围盒</param>
        private void ScaleByVertical(GameObject targetGO, Vector3 panelCrossPoint, Vector3 scaleTargetPosition, Vector3 dragDirection, Vector3 rightDireciton, GizmoOpDirection reverseGizmoOperateDirection, bool isMulti = true)
        {
            // Same computation on the y axis: the divisor is the bounds height and the current
            // mirroring is read from localScale.y.
            if (targetGO == null) return;

            //得到拖动的交点
            //目的为了让选中的物体边框线 跟随鼠标位置为矩形边线
            Vector3 mousePoint = MathfHelper.LianZX_JD(scaleTargetPosition, scaleTargetPosition + dragDirection, panelCrossPoint, panelCrossPoint + rightDireciton);

            //计算偏移量
            Vector3 reverseVertex = _scaleBoundsInfo.scaleballLocation[(int)reverseGizmoOperateDirection];
            // Declared as float here and as int in the horizontal version; both only ever hold 1
            // or -1.
            float dotValue = 1;
            if (Vector3.Dot(dragDirection, mousePoint - reverseVertex) < 0)
            {
                dotValue = -1;
            }

            //判断是否反向缩放
            bool prevIsReverse = targetGO.transform.localScale.y < 0;
            // True when the drag side disagrees with the sign of localScale.y, as in the
            // horizontal case.
            bool isReverse = prevIsReverse && dotValue >= 0 || !prevIsReverse && dotValue < 0;

            //获取每个方向的增量值
            Vector3 dir = mousePoint - reverseVertex;

            float scale = Mathf.Abs(_scaleBoundsInfo.height);
            float mouseDirDis = dir.magnitude;
            float targetDis = Vector3.Distance(scaleTargetPosition, mainCam.transform.position);
            //为了精确度，避免缩放为0，做一下最小值保护
            Vector3[] viewCenterCorners = AppUtility.GetCorners(mainCam, targetDis);
            float minScaleValue = Vector3.Distance(viewCenterCorners[0], viewCenterCorners[1]);
            if (mouseDirDis < minScaleValue * 0.001f)
            {
                mouseDirDis = minScaleValue * 0.001f;
            }
            bool prevScaleIsZero = Mathf.Approximately(scale, 0);
            if (isReverse)
            {
                prevScaleIsZero = true;
            }

            ScaleByVertical(targetGO, isMulti, prevScaleIsZero, dotValue, mouseDirDis / scale, reverseGizmoOperateDirection);
        }
        /// <summary>
        /// 横向缩放UI
        /// </summary>
        /// <param name="target">目标UI</param>
        /// <param name="isMulti">是否所有选择物体</param>
        /// <param name="prevScaleIsZero">操作物体是否为0</param>
        /// <param name="dotValue">与操作物体方向点乘</param>
        /// <param name="scale">缩放比率</param>
        /// <param name="reverseGizmoOperateDirection">对面方向</param>
        private void ScaleByHorizontal(GameObject target, bool isMulti, bool prevScaleIsZero, float dotValue, float scale, GizmoOpDirection reverseGizmoOperateDirection)
        {
            //本次拖拽向量
            Vector3 dragVec = Vector3.zero;
            // The operated direction is fixed at LowerRight, so the switch always measures dragVec
            // from the anchor to the MiddleRight scale ball, across the current width.
            GizmoOpDirection gizmoOperateDirection = GizmoOpDirection.LowerRight;
            GameObject targetOld = target;
            if (!isMulti && targetOld != target)
            {
                return;
            }

            Transform rectTran = targetOld.transform;
            BoundsInfo boundsInfo = _scaleBoundsInfo;
            switch (gizmoOperateDirection)//计算本次拖拽方向向量
            {
                case GizmoOpDirection.UpperLeft:
                case GizmoOpDirection.LowerLeft:
                case GizmoOpDirection.MiddleLeft:
                    dragVec = boundsInfo.scaleballLocation[(int)GizmoOpDirection.MiddleLeft] - boundsInfo.scaleballLocation[(int)reverseGizmoOperateDirection];
                    break;
                case GizmoOpDirection.UpperRight:
                case GizmoOpDirection.LowerRight:
                case GizmoOpDirection.MiddleRight:
                    dragVec = boundsInfo.scaleballLocation[(int)GizmoOpDirection.MiddleRight] - boundsInfo.scaleballLocation[(int)reverseGizmoOperateDirection];
                    break;
            }
            Vector2 scaleSizeOld = rectTran.localScale;
            RectTransform rectRransform = rectTran as RectTransform;
            if (rectRransform != null)
            {
                scaleSizeOld = new Vector2(rectRransform.sizeDelta.x, rectRransform.sizeDelta.y);
            }

            // semidiameter is the current span from anchor to moving edge and dragDistance the
            // requested span; a ratio of 1.5 on a span of 2 gives 3.
            float semidiameter = dragVec.magnitude;
            float dragDistance = scale * semidiameter;
            Vector2 curScaleSize;

            if (prevScaleIsZero)
            {
                if (!Mathf.Approximately(dragDistance, 0))
                {
                    // On the absolute path the new span lies beyond the anchor, so the position
                    // moves back by half of old plus new span. With the anchor at 0, old edge at 2
                    // and centre at 1, a new span of 3 moves the centre by -2.5 to -1.5, the
                    // middle of -3 and 0 when the pivot is centred.
                    dragVec.Normalize();
                    //位置差值 = (目标距离 + 半径) * 向量方向 * (坐标为世界坐标 默认坐标系为-1)  * (2分之1) ==> 为缩小的一部分距离向量
                    Vector3 dragVector = ((dragDistance + semidiameter) * dragVec * -1f) * 0.5f;
                    rectTran.position += dragVector; //更新位置 
                    // The span is divided by the x component that AppUtility.GetParentScale
                    // returns before being written to sizeDelta or localScale.
                    float distance = dragDistance / AppUtility.GetParentScale(rectTran.transform).x;

                    if (rectRransform != null)
                    {
                        // Width goes into sizeDelta as a magnitude and the side goes into the sign
                        // of localScale.x. That sign is flipped when it disagrees with distance
                        // times dotValue, so an unmirrored shape dragged behind its anchor ends up
                        // mirrored.
                        bool currentX = rectTran.transform.localScale.x >= 0;
                        rectRransform.sizeDelta = new Vector2(Mathf.Abs(distance), rectRransform.sizeDelta.y);

                        if (currentX)
                        {
                            if (distance * dotValue < 0)
                            {
                                rectTran.localScale = new Vector3(-rectTran.localScale.x, rectTran.localScale.y, rectTran.localScale.z);
                            }
                        }
                        else
                        {
                            if (distance * dotValue >= 0)
                            {
                                rectTran.localScale = new Vector3(-rectTran.localScale.x, rectTran.localScale.y, rectTran.localScale.z);
                            }
                        }
                    }
                    else
                    {
                        //我们编辑的是世界坐标中的缩放
                        //默认取 BoxCollider 的 size 作为对象原始大小，没有时为1
                        float originSize = 1.0f;
                        // Without a RectTransform the width is written to localScale.x relative to
                        // the BoxCollider's x size when one exists; a box size of 2 and a span of
                        // 3 give 1.5 times dotValue.
                        BoxCollider box = rectTran.GetComponent<BoxCollider>();
                        if (box != null)
                        {
                            originSize = box.size.x;
                        }

                        float distance_scaled = distance / originSize;

                        rectTran.localScale = new Vector3(distance_scaled * dotValue, rectTran.localScale.y, rectTran.localScale.z);
                    }
                }
            }
            else
            {
                // On the relative path the pivot moves forward by half the growth. Anchor 0, edge
                // 2 and a new span of 3 shift the centre by 0.5, from 1 to 1.5, and sizeDelta.x
                // scales by the same ratio, 100 becoming 150.
                Vector3 dragVector = ((dragDistance - semidiameter) * dragVec.normalized) * 0.5f;

                rectTran.position += dragVector;
                if (rectRransform != null)
                {
                    Vector2 sizeDelta = rectRransform.sizeDelta;
                    sizeDelta.x = scale * sizeDelta.x * dotValue;
                    // This path runs only when the drag stays on the shape's current side, so
                    // storing the magnitude keeps the width positive and localScale keeps its
                    // existing sign.
                    rectRransform.sizeDelta = new Vector2(Mathf.Abs(sizeDelta.x), rectRransform.sizeDelta.y);
                }
                else
                {
                    // dotValue here always matches the current sign of localScale.x, so the scale
                    // grows or shrinks without flipping.
                    rectTran.localScale = new Vector3(scale * Mathf.Abs(rectTran.localScale.x) * dotValue, rectTran.localScale.y, rectTran.localScale.z);
                }
            }

            curScaleSize = rectTran.transform.localScale;
            if (rectRransform != null)
            {
                curScaleSize = new Vector2(rectRransform.sizeDelta.x, rectRransform.sizeDelta.y);
            }
        }

        /// <summary>
        /// 纵向缩放UI
        /// </summary>
        /// <param name="target">目标UI</param>
        /// <param name="isMulti">是否所有选择物体</param>
        /// <param name="prevScaleIsZero"></param>
        /// <param name="dotValue">与操作物体方向点乘</param>
        /// <param name="scale">缩放比率</param>
        /// <param name="reverseGizmoOperateDirection">对面方向</param>
        private void ScaleByVertical(GameObject target, bool isMulti, bool prevScaleIsZero, float dotValue, float scale, GizmoOpDirection reverseGizmoOperateDirection)
        {
            //本次拖拽向量
            Vector3 dragVec = Vector3.zero;
            // With the fixed LowerRight direction, dragVec runs from the anchor to the LowerCenter
            // scale ball, across the current height.
            GizmoOpDirection gizmoOperateDirection = GizmoOpDirection.LowerRight;
            GameObject targetOld = target;
            if (targetOld == null)
            {
                return;
            }
            if (!isMulti && targetOld != target)
            {
                return;
            }

            Transform rectTran = targetOld.transform;
            BoundsInfo boundsInfo = _scaleBoundsInfo;
            switch (gizmoOperateDirection)//计算本次拖拽方向向量
            {
                case GizmoOpDirection.UpperLeft:
                case GizmoOpDirection.UpperCenter:
                case GizmoOpDirection.UpperRight:
                    dragVec = boundsInfo.scaleballLocation[(int)GizmoOpDirection.UpperCenter] - boundsInfo.scaleballLocation[(int)reverseGizmoOperateDirection];
                    break;
                case GizmoOpDirection.LowerCenter:
                case GizmoOpDirection.LowerLeft:
                case GizmoOpDirection.LowerRight:
                    dragVec = boundsInfo.scaleballLocation[(int)GizmoOpDirection.LowerCenter] - boundsInfo.scaleballLocation[(int)reverseGizmoOperateDirection];
                    break;
            }
            Vector2 scaleSizeOld = rectTran.localScale;
            RectTransform rectRransform = rectTran as RectTransform;
            if (rectRransform != null)
            {
                scaleSizeOld = new Vector2(rectRransform.sizeDelta.x, rectRransform.sizeDelta.y);
            }

            float semidiameter = dragVec.magnitude;
            float dragDistance = scale * semidiameter;
            Vector2 curScaleSize;

            if (prevScaleIsZero)
            {

                if (!Mathf.Approximately(dragDistance, 0))
                {
                    // The absolute path works as in the horizontal overload, on y: the centre
                    // moves back by half of old plus new height and the sign of localScale.y takes
                    // the side from dotValue.
                    dragVec.Normalize();
                    //位置差值 = (目标距离 + 半径) * 向量方向 * (坐标为世界坐标 默认坐标系为-1)  * (2分之1) ==> 为缩小的一部分距离向量
                    Vector3 dragVector = ((dragDistance + semidiameter) * dragVec * -1f) * 0.5f;
                    rectTran.position += dragVector;
                    float distance = dragDistance / AppUtility.GetParentScale(rectTran.transform).y;

                    if (rectRransform != null)
                    {
                        bool currentY = rectTran.transform.localScale.y >= 0;
                        rectRransform.sizeDelta = new Vector2(rectRransform.sizeDelta.x, Mathf.Abs(distance));

                        if (currentY)
                        {
                            if (distance * dotValue < 0)
                            {
                                rectTran.localScale = new Vector3(rectTran.localScale.x, -rectTran.localScale.y, rectTran.localScale.z);
                            }
                        }
                        else
                        {
                            if (distance * dotValue >= 0)
                            {
                                rectTran.localScale = new Vector3(rectTran.localScale.x, -rectTran.localScale.y, rectTran.localScale.z);
                            }
                        }
                    }
                    else
                    {
                        //我们编辑的是世界坐标中的缩放
                        //默认取 BoxCollider 的 size 作为对象原始大小，没有时为1
                        float originSize = 1.0f;
                        BoxCollider box = rectTran.GetComponent<BoxCollider>();
                        if (box != null)
                        {
                            // Without a RectTransform the height is taken relative to the
                            // BoxCollider's y size, or 1 when there is none.
                            originSize = box.size.y;
                        }

                        float distance_scaled = distance / originSize;

                        rectTran.localScale = new Vector3(rectTran.localScale.x, distance_scaled * dotValue, rectTran.localScale.z);
                    }
                }
            }
            else
            {

                // The relative path moves the centre by half the height change along dragVec and
                // scales sizeDelta.y or localScale.y by the ratio.
                Vector3 dragVector = ((dragDistance - semidiameter) * dragVec.normalized) * 0.5f;

                rectTran.position += dragVector;

                if (rectRransform != null)
                {
                    Vector2 sizeDelta = rectRransform.sizeDelta;
                    sizeDelta.y = scale * sizeDelta.y * dotValue;
                    rectRransform.sizeDelta = new Vector2(rectRransform.sizeDelta.x, Mathf.Abs(sizeDelta.y));
                }
                else
                {
                    rectTran.localScale = new Vector3(rectTran.localScale.x, scale * Mathf.Abs(rectTran.localScale.y) * dotValue, rectTran.localScale.z);
                }
            }

            curScaleSize = rectTran.transform.localScale;
            if (rectRransform != null)
            {
                curScaleSize = new Vector2(rectRransform.sizeDelta.x, rectRransform.sizeDelta.y);
            }
            // This step refreshes _scaleBoundsInfo, unlike the horizontal one, so later bounds
            // reads in OnDrag start from the scaled shape.
            CalcSelectObjBounds();
        }

        #endregion
    }
}

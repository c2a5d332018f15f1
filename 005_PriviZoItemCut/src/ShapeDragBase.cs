/*
 * Places a newly inserted 2D shape at the pointer and sizes it by dragging. A click, or the first
 * drag start, calls SetPosition, which moves the selected item's Root under the pointer and
 * records the start screen point. Each OnDrag records the end point and picks a direction and
 * quadrant from start to end. It then resizes the item, first horizontally and then vertically,
 * using the mouse ray's hit on the item's plane. Line shapes are updated through
 * ArrowsLineBaseItem, while other shapes get NeedFlip during the drag and a mirrored localScale in
 * OnEndDrag. SetCamera must come before OnBeginDrag, OnDrag and OnMouseClick, which convert points
 * through mainCam.
 */
using ArrowsLineBaseItem = PriviZo.ShapeComponent.ArrowsLineBaseItem;
using BasicOperation;
using SVGImporter;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using PriviZo.ItemCut;

namespace PriviZo.ItemCut
{
    using BoundsInfo = PriviZo.ShapeComponent.BoundsInfo;
    using MeshHelper = PriviZo.ShapeComponent.MeshHelper;

    public class ShapeDragBase : IShapeInsertDrag
    {
        /// <summary>
        /// Camera used for every screen, viewport and world conversion; it stays null until
        /// SetCamera is called.
        /// </summary>
        private Camera mainCam;



        /// <summary>
        /// 设置camera
        /// </summary>
        /// <param name="cam"></param>
        public void SetCamera(Camera cam)
        {
            mainCam = cam;
        }

        /// <summary>
        /// 开始拖拽
        /// </summary>
        public void OnBeginDrag(Vector3 startpoint)
        {
            // Only the first begin-drag after a reset places the shape at the press point; another
            // OnBeginDrag without an OnEndDrag in between leaves position and size alone.
            if (_isfirstset)
            {
                SetPosition(startpoint);
                _isfirstset = false;

                if (Shape2DManager.Instance.CurrentSelect.ItemDataShape2D.CurrentGroup == ShapeTypeGroup.Line)
                {
                    var baselineItem = Shape2DManager.Instance.CurrentSelect.CurrentType as ArrowsLineBaseItem;
                    // Line shapes are refreshed through their ArrowsLineBaseItem right after
                    // placement.
                    baselineItem.Update(true, true);
                }
               
            }

            // IsDrag is raised on every begin-drag and lowered only in OnEndDrag.
            Shape2DManager.Instance.IsDrag = true;
        }


        /// <summary>
        /// OnDrag
        /// </summary>
        /// <param name="endPoint"></param>
        public void OnDrag(Vector3 endPoint)
        {
            // Without a current selection nothing happens, and SetPosition is not reached, so
            // _endScreenPos keeps its previous value.
            if (null == Shape2DManager.Instance.CurrentSelect)
            {
                return;
            }

            var insItem = Shape2DManager.Instance.CurrentSelect;
            var svgAssetsNew = insItem.CurrentType.SvgAssets as SVGAssetNew;

            // In drag mode SetPosition only stores _endScreenPos; it does not move the item.
            SetPosition(endPoint, true);

            // If the pointer has not left the start point, the size is left untouched, so no
            // zero-length ratio is computed.
            if (_startScreenPos == _endScreenPos)
            {
                return;
            }

            // Classifies the drag in screen pixels, where y grows upward. The diagonal cases are
            // tested before the near-axis ones, so a drag from (100.2, 50) to (100.8, 80) is
            // UpperRight, not UpperCenter. The near-axis cases compare truncated coordinates, so
            // they match only when both points share a whole pixel column or row.
            if (_startScreenPos.x < _endScreenPos.x && _startScreenPos.y < _endScreenPos.y)
            {
                _dragEndQuadrant = eQuadrant.eQuadrantFirst;
                _dragDirction = GizmoOpDirection.UpperRight;
            }
            else if ((int)_startScreenPos.x == (int)_endScreenPos.x && _startScreenPos.y < _endScreenPos.y)
            {
                _dragEndQuadrant = eQuadrant.eQuadrantFirst;
                _dragDirction = GizmoOpDirection.UpperCenter;
            }
            else if (_startScreenPos.x > _endScreenPos.x && _startScreenPos.y < _endScreenPos.y)
            {
                _dragEndQuadrant = eQuadrant.eQuadrantSecend;
                _dragDirction = GizmoOpDirection.UpperLeft;
            }
            else if (_startScreenPos.x > _endScreenPos.x && (int)_startScreenPos.y == (int)_endScreenPos.y)
            {
                _dragEndQuadrant = eQuadrant.eQuadrantSecend;
                _dragDirction = GizmoOpDirection.MiddleLeft;
            }
            else if (_startScreenPos.x > _endScreenPos.x && _startScreenPos.y > _endScreenPos.y)
            {
                _dragEndQuadrant = eQuadrant.eQuadrantThird;
                _dragDirction = GizmoOpDirection.LowerLeft;
            }
            else if ((int)_startScreenPos.x == (int)_endScreenPos.x && _startScreenPos.y > _endScreenPos.y)
            {
                _dragEndQuadrant = eQuadrant.eQuadrantThird;
                _dragDirction = GizmoOpDirection.LowerCenter;
            }
            else if (_startScreenPos.x < _endScreenPos.x && _startScreenPos.y > _endScreenPos.y)
            {
                _dragEndQuadrant = eQuadrant.eQuadrantForth;
                _dragDirction = GizmoOpDirection.LowerRight;
            }
            else if (_startScreenPos.x < _endScreenPos.x && (int)_startScreenPos.y == (int)_endScreenPos.y)
            {
                _dragEndQuadrant = eQuadrant.eQuadrantForth;
                _dragDirction = GizmoOpDirection.MiddleRight;
            }

            // Root is the GameObject being resized; its RectTransform supplies the bounds whose
            // scale-ball locations serve as the fixed ends of each measured length.
            var goRectTrans = Shape2DManager.Instance.CurrentSelect.Root;
            var recTrans = goRectTrans.GetComponent<RectTransform>();


            // Bounds are captured once here and read by both scaling passes. ScaleByHorizontal
            // does not refresh them, so the vertical pass still works from the bounds taken before
            // this frame's horizontal change.
            _scaleBoundsInfo = MeshHelper.CalcScalePoints(recTrans);
            //视口射线
            var mousePos = Input.mousePosition;
            // Ray from the camera through the current pointer position.
            Ray rayInViewPos = mainCam.ScreenPointToRay(mousePos);
            //求和视口面板的交点
            Vector3 viewCrossPos = Vector3.zero;
            // The item's forward axis is negated if needed so the plane normal faces the same way
            // as the camera's view. The mouse ray is then intersected with the plane through the
            // item's position, which gives viewCrossPos.
            var tempNormal = goRectTrans.transform.forward;
            if (Vector3.Dot(mainCam.transform.forward, tempNormal) < 0)
            {
                tempNormal = -tempNormal;
            }
            MathfHelper.CalPlaneLineIntersectPoint(tempNormal, goRectTrans.transform.position, rayInViewPos.direction, rayInViewPos.origin, out viewCrossPos);

            //点击射线和拖拽位置射线判断  拖拽点是否在点击位置偏右方向
            if (Vector3.Dot(viewCrossPos - rayInViewPos.origin, rayInViewPos.direction) > 0)
            {
                //DragScaleBall 向右和向上拖拽
                var panelPosition = goRectTrans.transform.position;
                // Scaling runs only when the hit point lies ahead of the ray origin along the ray.
                var panelUp = goRectTrans.transform.up;
                // The item's down axis is passed as the vertical drag direction, so height is
                // measured downward from the UpperCenter ball.
                var panelFront = -panelUp;
                var panelRight = goRectTrans.transform.right;

                //垂直控制  横向拉伸的时候
                ScaleByHorizontal(goRectTrans, viewCrossPos, panelPosition, panelUp, panelRight, GizmoOpDirection.MiddleLeft);
                // The horizontal pass measures from the MiddleLeft ball along the item's right
                // axis. The vertical pass measures from the UpperCenter ball along its down axis.
                ScaleByVertical(goRectTrans, viewCrossPos, panelPosition, panelFront, panelRight, GizmoOpDirection.UpperCenter);
            }

            if (Shape2DManager.Instance.CurrentSelect.ItemDataShape2D.CurrentGroup != ShapeTypeGroup.Line)
            {
                // For non-line shapes, NeedFlip follows the direction: leftward gives X, upward
                // gives Y and up-left gives XY. LowerCenter, LowerRight and MiddleRight leave the
                // previous value.
                SimilarRectBaseShapeItem simShapeItem =
                    Shape2DManager.Instance.CurrentSelect.CurrentType as SimilarRectBaseShapeItem;
                if (_dragDirction == GizmoOpDirection.MiddleLeft ||
                    _dragDirction == GizmoOpDirection.LowerLeft)
                {
                    simShapeItem.NeedFlip = eTransfromType.eTransAxisX;
                }

                if (_dragDirction == GizmoOpDirection.UpperCenter ||
                    _dragDirction == GizmoOpDirection.UpperRight)
                {
                    simShapeItem.NeedFlip = eTransfromType.eTransAxisY;
                }

                if (_dragDirction == GizmoOpDirection.UpperLeft)
                {
                    simShapeItem.NeedFlip = eTransfromType.eTransAxisXY;
                }
            }

            {
                // Refreshes the item, then recomputes _scaleBoundsInfo from its transform so the
                // next frame starts from the new size.
                insItem.Fresh(true);
                CalcSelectObjBounds();

                if (Shape2DManager.Instance.CurrentSelect.ItemDataShape2D.CurrentGroup == ShapeTypeGroup.Line)
                {
                    var baselineItem = Shape2DManager.Instance.CurrentSelect.CurrentType as ArrowsLineBaseItem;
                    // Lines receive the quadrant and both screen points. The two world-space gizmo
                    // arguments are zero here, whereas SvgDragBase passes real gizmo positions.
                    baselineItem.PreUpdate((PriviZo.ShapeComponent.eQuadrant)_dragEndQuadrant, this._startScreenPos, this._endScreenPos, new Vector3(), new Vector3());
                    baselineItem.Update(false, false);
                }
            }
        }

        /// <summary>
        /// 结束拖拽
        /// </summary>
        public void OnEndDrag()
        {
            // Re-arms placement so the next click or drag start places the shape again.
            _isfirstset = true;
            Shape2DManager.Instance.IsDrag = false;

            if (Shape2DManager.Instance.CurrentSelect.ItemDataShape2D.CurrentGroup == ShapeTypeGroup.Line)
            {
                // Line shapes finish through ArrowsLineBaseItem.OnEndDrag; other shapes get the
                // mirror that matches the NeedFlip chosen during the drag.
                var baselineItem = Shape2DManager.Instance.CurrentSelect.CurrentType as ArrowsLineBaseItem;
                baselineItem.OnEndDrag();
            }
            else
            {
                var selectObj = Shape2DManager.Instance.CurrentSelect.Root;
                if (selectObj)
                {
                    // The direction-to-axis mapping matches the NeedFlip choice in OnDrag.
                    // MiddleLeft or LowerLeft negates x, UpperCenter or UpperRight negates y, and
                    // UpperLeft negates both, so (1, 1, 1) becomes (-1, -1, 1).
                    if (_dragDirction == GizmoOpDirection.MiddleLeft ||
                        _dragDirction == GizmoOpDirection.LowerLeft)
                    {
                        selectObj.transform.localScale =
                            new Vector3(-selectObj.transform.localScale.x,
                                selectObj.transform.localScale.y,
                                selectObj.transform.localScale.z);
                    }

                    if (_dragDirction == GizmoOpDirection.UpperCenter ||
                        _dragDirction == GizmoOpDirection.UpperRight)
                    {
                        selectObj.transform.localScale = new Vector3(selectObj.transform.localScale.x,
                            -selectObj.transform.localScale.y, selectObj.transform.localScale.z);
                    }

                    if (_dragDirction == GizmoOpDirection.UpperLeft)
                    {
                        selectObj.transform.localScale =
                            new Vector3(-selectObj.transform.localScale.x,
                                -selectObj.transform.localScale.y,
                                selectObj.transform.localScale.z);
                    }
                }
            }
            // The final refresh runs for line and non-line shapes alike.
            Shape2DManager.Instance.CurrentSelect.Fresh(true);
        }
        /// <summary>
        /// 点击插入
        /// </summary>
        public void OnMouseClick(Vector3 insertpoint)
        {
            // Ignored while a drag is under way, because _isfirstset is false between OnBeginDrag
            // and OnEndDrag; a click does not clear the flag itself.
            if (_isfirstset == false)
            {
                return;
            }
            // Places the shape at the click point with its starting size.
            SetPosition(insertpoint, false);
            if (Shape2DManager.Instance.CurrentSelect.ItemDataShape2D.CurrentGroup == ShapeTypeGroup.Line)
            {
                var baselineItem = Shape2DManager.Instance.CurrentSelect.CurrentType as ArrowsLineBaseItem;
                baselineItem.Update(true, false);
            }
        }

        /// <summary>
        /// True until a drag begins; gates placement in OnBeginDrag and OnMouseClick.
        /// </summary>
        private bool _isfirstset = true;
        /// <summary>
        /// Direction from the latest OnDrag; OnEndDrag reads it again to choose the mirror.
        /// </summary>
        private GizmoOpDirection _dragDirction;
        /// <summary>
        /// Quadrant handed to line items in PreUpdate.
        /// </summary>
        private eQuadrant _dragEndQuadrant = eQuadrant.eQuadrantFirst;
        /// <summary>
        /// Pixel point where placement happened; set only in placement mode.
        /// </summary>
        private Vector2 _startScreenPos;
        /// <summary>
        /// Pixel point of the current drag frame; reset to zero on placement.
        /// </summary>
        private Vector2 _endScreenPos;
        /// <summary>
        /// Bounds and scale-ball locations of the selected item, shared by the scaling methods and
        /// refreshed by CalcSelectObjBounds.
        /// </summary>
        private BoundsInfo _scaleBoundsInfo;

        /// <summary>
        /// Maps a screen point to a world point at the same camera distance as the item. With
        /// isdrag false it also moves and presizes the item and records the start point. With
        /// isdrag true it only records the end point.
        /// </summary>
        private Vector3 SetPosition(Vector3 postiont, bool isdrag = false)
        {
            // The incoming z is dropped; depth is taken from the item's current position instead.
            var newPos = new Vector3(postiont.x, postiont.y);

            //新坐标
            Vector3 uiPos = mainCam.ScreenToViewportPoint(newPos);

            //平面位置
            if (isdrag == true)
            {
                // In drag mode, only the end point is stored, and an unmoved pointer returns a
                // zero vector.
                _endScreenPos = new Vector2(postiont.x, postiont.y);
                if (_endScreenPos == _startScreenPos)
                {
                    return new Vector3();
                }
            }
            else
            {
                // Placement starts a new gesture: it sets the start point and clears the end
                // point.
                _startScreenPos = new Vector2(postiont.x, postiont.y);
                _endScreenPos = new Vector2();
            }

            // The viewport z of the item's position is reused, so ViewportToWorldPoint puts the
            // new point at the item's current distance from the camera.
            Vector3 oriWorldPos = mainCam.WorldToViewportPoint(Shape2DManager.Instance.CurrentSelect.Root.transform.position);
            Vector3 worldPos = mainCam.ViewportToWorldPoint(new Vector3(uiPos.x, uiPos.y, oriWorldPos.z));
            if (isdrag == false)
            {
                // Moves the item under the pointer before any size change.
                Shape2DManager.Instance.CurrentSelect.Root.transform.position = worldPos;
                var rectTransform = Shape2DManager.Instance.CurrentSelect.Root.GetComponent<RectTransform>();
                // Some symbol shapes start smaller. Each factor multiplies the current sizeDelta,
                // so a 100×100 equalSign becomes 80×33.
                if (Shape2DManager.Instance.CurrentSelect.ItemDataShape2D.CurrentShape == CutShapeBasicType.equalSign)
                {
                    rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x * 0.8f, rectTransform.sizeDelta.y * 0.33f);
                }
                else if (Shape2DManager.Instance.CurrentSelect.ItemDataShape2D.CurrentShape == CutShapeBasicType.divisionSign)
                {
                    rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x * 0.8f, rectTransform.sizeDelta.y * 0.58f);
                }
                else if (Shape2DManager.Instance.CurrentSelect.ItemDataShape2D.CurrentShape == CutShapeBasicType.minus)
                {
                    rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x * 0.8f, rectTransform.sizeDelta.y * 0.17f);
                }
                else if (Shape2DManager.Instance.CurrentSelect.ItemDataShape2D.CurrentShape == CutShapeBasicType.unequalSign)
                {
                    rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x * 0.65f, rectTransform.sizeDelta.y * 0.65f);
                }
                else if (Shape2DManager.Instance.CurrentSelect.ItemDataShape2D.CurrentShape == CutShapeBasicType.plusSign)
                {
                    rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x * 0.5f, rectTransform.sizeDelta.y * 0.5f);
                }
                else if (Shape2DManager.Instance.CurrentSelect.ItemDataShape2D.CurrentShape == CutShapeBasicType.productSign)
                {
                    rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x * 0.5f, rectTransform.sizeDelta.y * 0.5f);
                }
                else if (Shape2DManager.Instance.CurrentSelect.ItemDataShape2D.CurrentShape == CutShapeBasicType.leftBrace || Shape2DManager.Instance.CurrentSelect.ItemDataShape2D.CurrentShape == CutShapeBasicType.rightBrace)
                {
                    // Braces and square brackets keep their sizeDelta and instead get localScale
                    // (0.08, 1, 1).
                    rectTransform.transform.localScale = new Vector3(0.08f, 1f, 1f);
                }
                else if (Shape2DManager.Instance.CurrentSelect.ItemDataShape2D.CurrentShape == CutShapeBasicType.leftSquareBracket || Shape2DManager.Instance.CurrentSelect.ItemDataShape2D.CurrentShape == CutShapeBasicType.rightSquareBracket)
                {
                    rectTransform.transform.localScale = new Vector3(0.08f, 1f, 1f);
                }

                // Bounds are taken after the size change, the root is moved to the bounds'
                // right_down point, and the bounds are taken again so _scaleBoundsInfo matches the
                // final position.
                _scaleBoundsInfo = MeshHelper.CalcScalePoints(rectTransform);
                worldPos = _scaleBoundsInfo.right_down;
                Shape2DManager.Instance.CurrentSelect.Root.transform.position = worldPos;
                _scaleBoundsInfo = MeshHelper.CalcScalePoints(rectTransform);
            }

            // In drag mode this is the converted end point, which is returned without being
            // applied to the item.
            return worldPos;
        }
        /// <summary>
        /// 重新刷新选择物体的尺寸信息 保存在_scaleBoundsInfo
        /// </summary>
        void CalcSelectObjBounds()
        {
            // Does nothing when the selection has no Root.
            var selectObj = Shape2DManager.Instance.CurrentSelect.Root;
            if (selectObj == null)
            {
                return;
            }
          
            _scaleBoundsInfo = MeshHelper.CalcScalePoints(selectObj.transform);
        }
                
        /// <summary>
        /// Turns the pointer hit into a length ratio and a side along the horizontal axis, then
        /// hands both to the overload that applies them.
        /// </summary>
        private void ScaleByHorizontal(GameObject targetGO, Vector3 panelCrossPoint, Vector3 scaleTargetPosition, Vector3 upDireciton, Vector3 dragDirection, GizmoOpDirection reverseGizmoOperateDirection, bool isMulti = true)
        {
            if (targetGO == null)
            {
                return;
            }
            // LianZX_JD is given the line through the item along dragDirection and the line
            // through the hit point along upDireciton; its result is used as the drag point on the
            // horizontal axis.
            var panel_curves_CrossPoint = MathfHelper.LianZX_JD(scaleTargetPosition, scaleTargetPosition + dragDirection, panelCrossPoint, panelCrossPoint + upDireciton);
            // The measured length starts at the reverse ball, which is MiddleLeft when called from
            // OnDrag.
            var scaleLenStartLoc = _scaleBoundsInfo.scaleballLocation[(int)reverseGizmoOperateDirection];
            int dotValue = 1;
            // dotValue becomes -1 when the drag point lies on the side of the reverse ball
            // opposite to dragDirection.
            if (Vector3.Dot(dragDirection, panel_curves_CrossPoint - scaleLenStartLoc) < 0)
            {
                dotValue = -1;
            }
            bool prevScaleIsZero = targetGO.transform.localScale.x < 0;//比例是否是从正变负   和 负变正的情况
            // True when the side disagrees with the current mirror state, meaning localScale.x is
            // negative with dotValue +1, or non-negative with -1. This crossing case takes the
            // first branch of the overload.
            var prevScaleIsZero2 = (prevScaleIsZero && dotValue >= 0 || !prevScaleIsZero && dotValue < 0);

            var reverseGizmoTargetVec = panel_curves_CrossPoint - scaleLenStartLoc;
            // Ratio example: a stored width of 200 and a drag point 300 from the reverse ball give
            // proportion 300 and a ratio of 1.5.
            var prewidth = Mathf.Abs(_scaleBoundsInfo.width);
            var proportion = reverseGizmoTargetVec.magnitude;
            //设置最小的拉伸大小

            float distance = Vector3.Distance(scaleTargetPosition, mainCam.transform.position);
            // The minimum length is one thousandth of the distance between corners[0] and
            // corners[1] from AppUtility.GetCorners at the item's camera distance. It keeps the
            // ratio above zero when the pointer sits on the reverse ball.
            Vector3[] corners = AppUtility.GetCorners(mainCam, distance);
            float offset = Vector3.Distance(corners[0], corners[1]);//最小拉伸距离

            if (proportion < offset * 0.001f)
            {
                proportion = offset * 0.001f;
            }

            // The crossing path is also taken when the stored width is approximately zero.
            bool firstS = Mathf.Approximately(prewidth, 0);
            if (prevScaleIsZero2)
            {
                firstS = true;
            }
            ScaleByHorizontal(targetGO, isMulti, firstS, dotValue, proportion / prewidth, reverseGizmoOperateDirection);
        }

        /// <summary>
        /// Vertical counterpart: it measures against height and localScale.y and intersects with a
        /// line along rightDireciton. Its dotValue is a float here.
        /// </summary>
        private void ScaleByVertical(GameObject targetGO, Vector3 panelCrossPoint, Vector3 scaleTargetPosition, Vector3 dragDirection,
            Vector3 rightDireciton, GizmoOpDirection reverseGizmoOperateDirection, bool isMulti = true)
        {
            if (targetGO == null)
            {
                return;
            }


            var panel_curves_CrossPoint = MathfHelper.LianZX_JD(scaleTargetPosition, scaleTargetPosition + dragDirection, panelCrossPoint, panelCrossPoint + rightDireciton);
            var scaleLenStartLoc = _scaleBoundsInfo.scaleballLocation[(int)reverseGizmoOperateDirection];
            float dotValue = 1;
            if (Vector3.Dot(dragDirection, panel_curves_CrossPoint - scaleLenStartLoc) < 0)
            {
                dotValue = -1;
            }
            bool prevScaleIsZero = targetGO.transform.localScale.y < 0;//比例是否是从正变负   和 负变正的情况
            var prevScaleIsZero2 = prevScaleIsZero && dotValue >= 0 || !prevScaleIsZero && dotValue < 0;

            var reverseGizmoTargetVec = panel_curves_CrossPoint - scaleLenStartLoc;
            var prewidth = Mathf.Abs(_scaleBoundsInfo.height);
            var proportion = reverseGizmoTargetVec.magnitude;

            //设置最小的拉伸大小

            float distance = Vector3.Distance(scaleTargetPosition, mainCam.transform.position);
            Vector3[] corners = AppUtility.GetCorners(mainCam, distance);
            float offset = Vector3.Distance(corners[0], corners[1]);//最小拉伸距离
            if (proportion < offset * 0.001f)
            {
                proportion = offset * 0.001f;
            }

            bool firstS = Mathf.Approximately(prewidth, 0);
            if (prevScaleIsZero2)
            {
                firstS = true;
            }
            ScaleByVertical(targetGO, isMulti, firstS, dotValue, proportion / prewidth, reverseGizmoOperateDirection);
        }

        /// <summary>
        /// Applies a width ratio. gizmoOperateDirection is LowerRight, so moveDirection is ball 7
        /// minus the reverse ball. offsetScale is that span, and dis is the new width.
        /// </summary>
        void ScaleByHorizontal(GameObject target, bool isMulti,bool prevScaleIsZero, float dotValue, float scale, GizmoOpDirection reverseGizmoOperateDirection)
        {
            Vector3 moveDirection = Vector3.zero;
            GizmoOpDirection gizmoOperateDirection = GizmoOpDirection.LowerRight;
            GameObject _scale_target = target;
            if (!isMulti && _scale_target != target)
            {
                return;
            }

            var tempTranform = _scale_target.transform;
            BoundsInfo boundsInfo = _scaleBoundsInfo;
            switch (gizmoOperateDirection)
            {
                case GizmoOpDirection.UpperLeft:
                case GizmoOpDirection.LowerLeft:
                case GizmoOpDirection.MiddleLeft:
                    moveDirection = boundsInfo.scaleballLocation[5] - boundsInfo.scaleballLocation[(int)reverseGizmoOperateDirection];
                    break;
                case GizmoOpDirection.UpperRight:
                case GizmoOpDirection.LowerRight:
                case GizmoOpDirection.MiddleRight:
                    moveDirection = boundsInfo.scaleballLocation[7] - boundsInfo.scaleballLocation[(int)reverseGizmoOperateDirection];
                    break;
            }


            RectTransform _curr_rect = tempTranform as RectTransform;

            float offsetScale = moveDirection.magnitude;
            // Example: a span of 200 with scale 1.5 gives dis 300.
            float dis = scale * offsetScale;
            if (prevScaleIsZero)
            {
                // Crossing branch: the position moves (dis + offsetScale) / 2 against
                // moveDirection. With a 200 span and dis 300, it moves 250 back, which puts the
                // centre 150 beyond the reverse ball on the other side.
                if (!Mathf.Approximately(dis, 0))
                {
                    moveDirection.Normalize();
                    Vector3 delta_1 = (dis + offsetScale) * moveDirection * -1.0f * 0.5f;
                    _scale_target.transform.position += delta_1;

                    // dis is converted into the parent's local units by dividing by the parent's x
                    // scale.
                    float offset1 = dis / AppUtility.GetParentScale(_scale_target.transform).x;
                    if (_curr_rect != null)
                    {
                        // For a RectTransform, the width becomes |offset1| and the sign goes into
                        // localScale.x. A non-negative scale with dotValue -1 is negated, and a
                        // negative scale with dotValue +1 is negated back.
                        bool isPositive = _scale_target.transform.localScale.x >= 0;
                        _curr_rect.sizeDelta = new Vector2(Mathf.Abs(offset1), _curr_rect.sizeDelta.y);
                        if (isPositive)
                        {
                            if (((offset1 * dotValue) < 0))//如果拉伸有趋势，翻转
                            {
                                tempTranform.localScale = new Vector3(-tempTranform.localScale.x, tempTranform.localScale.y, tempTranform.localScale.z);
                            }
                        }
                        else
                        {
                            if (((offset1 * dotValue) >= 0))
                            {
                                tempTranform.localScale = new Vector3(-tempTranform.localScale.x, tempTranform.localScale.y, tempTranform.localScale.z);
                            }
                        }
                    }
                    else
                    {
                        // Without a RectTransform, localScale.x is set directly to the signed
                        // width divided by the BoxCollider's x size, or by 1 when there is no
                        // collider.
                        float scaleBase = 1.0f;
                        BoxCollider col = _scale_target.GetComponent<BoxCollider>();
                        if (col != null)
                        {
                            scaleBase = col.size.x;
                        }
                        float fRes = (offset1 * dotValue) / scaleBase;

                        tempTranform.localScale = new Vector3(fRes, tempTranform.localScale.y, tempTranform.localScale.z);
                    }
                }
            }
            else
            {
                // Same-side branch: the position moves half the growth along moveDirection. Going
                // from 200 to 300 shifts it 50 toward ball 7.
                Vector3 delta_1 = (dis - offsetScale) * moveDirection.normalized * 0.5f;
                tempTranform.position += delta_1;
                if (_curr_rect != null)
                {

                    // sizeDelta.x is multiplied by the ratio; the absolute value keeps the width
                    // positive and leaves mirroring to localScale.
                    _curr_rect.sizeDelta = new Vector2(Mathf.Abs(scale * _curr_rect.sizeDelta.x * dotValue), _curr_rect.sizeDelta.y);

                }
                else
                {
                    // Without a RectTransform, localScale.x becomes the ratio times its magnitude,
                    // signed by dotValue.
                    tempTranform.localScale = new Vector3(scale * Mathf.Abs(tempTranform.localScale.x) * dotValue, tempTranform.localScale.y, tempTranform.localScale.z);
                }

            }
        }

        // 垂直方向的拉伸 

        private void ScaleByVertical(GameObject target, bool isMulti, bool prevScaleIsZero, float dotValue, float scale, GizmoOpDirection reverseGizmoOperateDirection)
        {
            // Vertical counterpart: moveDirection is ball 3 minus the reverse ball, and changes go
            // to sizeDelta.y or localScale.y.
            Vector3 moveDirection = Vector3.zero;
            GizmoOpDirection gizmoOperateDirection = GizmoOpDirection.LowerRight;
            GameObject _scale_target = target;
            if (_scale_target == null)
            {
                return;
            }

            if (!isMulti && _scale_target != target)
            {
                return;
            }
            var tempTranform = _scale_target.transform;

            BoundsInfo boundsInfo = _scaleBoundsInfo;
            switch (gizmoOperateDirection)
            {
                case GizmoOpDirection.UpperLeft:
                case GizmoOpDirection.UpperCenter:
                case GizmoOpDirection.UpperRight:
                    moveDirection = boundsInfo.scaleballLocation[1] - boundsInfo.scaleballLocation[(int)reverseGizmoOperateDirection];
                    break;
                case GizmoOpDirection.LowerCenter:
                case GizmoOpDirection.LowerLeft:
                case GizmoOpDirection.LowerRight:
                    moveDirection = boundsInfo.scaleballLocation[3] - boundsInfo.scaleballLocation[(int)reverseGizmoOperateDirection];
                    break;
            }


            RectTransform _curr_rect = tempTranform as RectTransform;

            var offsetScale = moveDirection.magnitude;
            var dis = scale * offsetScale;
            if (prevScaleIsZero)
            {
                if (!Mathf.Approximately(dis, 0))
                {
                    moveDirection.Normalize();
                    Vector3 delta_1 = (dis + offsetScale) * moveDirection * -1.0f * 0.5f;
                    _scale_target.transform.position += delta_1;

                    float offset1 = dis / AppUtility.GetParentScale(_scale_target.transform).y;
                    if (_curr_rect != null)
                    {
                        bool isPositive = _scale_target.transform.localScale.y >= 0;
                        _curr_rect.sizeDelta = new Vector2(_curr_rect.sizeDelta.x, Mathf.Abs(offset1));
                        if (isPositive)
                        {
                            if (((offset1 * dotValue)) < 0)
                            {
                                tempTranform.localScale = new Vector3(tempTranform.localScale.x, -tempTranform.localScale.y, tempTranform.localScale.z);
                            }
                        }
                        else
                        {
                            if (((offset1 * dotValue) >= 0))
                            {
                                tempTranform.localScale = new Vector3(tempTranform.localScale.x, -tempTranform.localScale.y, tempTranform.localScale.z);
                            }
                        }
                    }
                    else
                    {
                        float scaleBase = 1.0f;
                        BoxCollider col = _scale_target.GetComponent<BoxCollider>();
                        if (col != null)
                        {
                            scaleBase = col.size.y;
                        }
                        float fRes = (offset1 * dotValue) / scaleBase;

                        tempTranform.localScale = new Vector3(tempTranform.localScale.x, fRes, tempTranform.localScale.z);
                    }

                }
            }
            else
            {
                Vector3 delta_1 = (dis - offsetScale) * moveDirection.normalized * 0.5f;
                tempTranform.position += delta_1;
                if (_curr_rect != null)
                {

                    _curr_rect.sizeDelta = new Vector2(_curr_rect.sizeDelta.x, Mathf.Abs(scale * _curr_rect.sizeDelta.y * dotValue));
                }
                else
                {
                    tempTranform.localScale = new Vector3(tempTranform.localScale.x, scale * Mathf.Abs(tempTranform.localScale.y) * dotValue, tempTranform.localScale.z);
                }

            }

            // Only the vertical pass refreshes _scaleBoundsInfo at its end.
            CalcSelectObjBounds();
        }
    }
}

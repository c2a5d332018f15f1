/*
 * Resizes the selected objects from a corner handle by driving two AxisScale helpers, one for the
 * horizontal edge and one for the vertical edge next to that corner. Mouse down turns the handle's
 * screen bounds into a world-space panel one unit in front of the camera and places an anchor
 * point on its diagonal. Each drag measures how far the cursor lies from that anchor across the
 * panel and up the panel, and picks a leading axis from that. The leading helper's drag is caught
 * by OnAxisDraging, which scales the other dimension by the same ratio and stores the change in a
 * dictionary handed to the follower helper. Drag and mouse up use helpers and dictionaries that
 * only mouse down creates, so mouse down must come first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using BoundsInfo = PriviZo.ShapeComponent.BoundsInfo;
using MeshHelper = PriviZo.ShapeComponent.MeshHelper;
using GizmoOperateDirection = PriviZo.Form.GizmoOperateDirection;

namespace BasicOperation
{
    public class PanelScale : ScaleGizmoBehaviour
    {

        #region 变量

        /// <summary>
        /// Each object's transform as captured at mouse down; mouse up reports this local scale as
        /// the starting value of the whole gesture.
        /// </summary>
        private Dictionary<GameObject, GizmoTransfromInfo> _dicOriginalScaleObjInfo = null;
        /// <summary>
        /// Transforms captured at the start of each drag step, so each drag event reports the
        /// change made in that step rather than the change since mouse down.
        /// </summary>
        private Dictionary<GameObject, GizmoTransfromInfo> _tempDicPrevScaleObjInfo = null;

        private bool _isUniform = true; //移动坐标轴缩放是否等比例

        /// <summary>
        /// Helper for the horizontal edge, and the edge handle (MiddleLeft or MiddleRight, chosen
        /// by the corner) that it is told it is dragging.
        /// </summary>
        private AxisScale _axisXScale;
        private GizmoOperateDirection _xDirection;

        /// <summary>
        /// Helper for the vertical edge, and the edge handle (UpperCenter or LowerCenter) that it
        /// is told it is dragging.
        /// </summary>
        private AxisScale _axisYScale;
        private GizmoOperateDirection _yDirection;

        //用于计算支点的数据
        private Camera _mainCamera;
        private Vector3 _anchorPosition;  //缩放圆环控件的支点坐标
        private Vector2 _panelSize; // 缩放圆环控件尺寸
        private Vector3 _panelPosition; // 缩放圆环控件坐标
        /// <summary>
        /// Angle in degrees between the panel's vertical side and its diagonal, from atan2(width,
        /// height); a square panel gives 45.
        /// </summary>
        private float _angleY;
        private Vector3 _cameraRight;
        private Vector3 _cameraUp;

        /// <summary>
        /// Size change that OnAxisDraging applied to each transform in the current step, keyed by
        /// transform. It is rebuilt empty each step and passed to both helpers as dicScaleInfo.
        /// </summary>
        private Dictionary<Transform, FloatChange> _dicScale;
        /// <summary>
        /// True while the follower helper drags, which makes OnAxisDraging ignore its callbacks so
        /// that only the leading axis writes into _dicScale.
        /// </summary>
        private bool _isSetUniformScale = false;
        /// <summary>
        /// Helper leading the current drag; OnAxisDraging uses it to find the other helper, whose
        /// per-object ScaleInfo supplies the sign pair.
        /// </summary>
        private AxisScale _currentAxisScale = null;

        /// <summary>
        /// Handle the user actually grabbed; operateDirection on the shared info object is
        /// overwritten for each helper call and restored from this field afterwards.
        /// </summary>
        private GizmoOperateDirection _operateDirection;

        #endregion

        #region 事件

        public override void OnMouseDownEvent(GizmoInfo info)
        {
            ScaleGizmoInfo scaleGizmoInfo = info as ScaleGizmoInfo;

            _operateDirection = scaleGizmoInfo.operateDirection;

            _mainCamera = CameraManager.Instance.MainCam;

            // Screen-space handle points with the bounds offset removed. They are converted at
            // depth 1, so panel size and position are measured on a plane one unit in front of the
            // camera.
            Vector3 upperCenterScreenPoint = scaleGizmoInfo.screenBounds.upperCenter - scaleGizmoInfo.screenBounds.offset;
            Vector3 lowerCenterScreenPoint = scaleGizmoInfo.screenBounds.lowerCenter - scaleGizmoInfo.screenBounds.offset;

            Vector3 middleLeftScreenPoint = scaleGizmoInfo.screenBounds.middleLeft - scaleGizmoInfo.screenBounds.offset;
            Vector3 middleRightScreenPoint = scaleGizmoInfo.screenBounds.middleRight - scaleGizmoInfo.screenBounds.offset;

            Vector3 middleCenterScreenPoint = scaleGizmoInfo.screenBounds.middleCenter - scaleGizmoInfo.screenBounds.offset;

            Vector3 upperCenterWorldPoint = _mainCamera.ScreenToWorldPoint(new Vector3(upperCenterScreenPoint.x, upperCenterScreenPoint.y, 1));
            Vector3 lowerCenterWorldPoint = _mainCamera.ScreenToWorldPoint(new Vector3(lowerCenterScreenPoint.x, lowerCenterScreenPoint.y, 1));

            Vector3 middleLeftWorldPoint = _mainCamera.ScreenToWorldPoint(new Vector3(middleLeftScreenPoint.x, middleLeftScreenPoint.y, 1));
            Vector3 middleRightWorldPoint = _mainCamera.ScreenToWorldPoint(new Vector3(middleRightScreenPoint.x, middleRightScreenPoint.y, 1));

            _panelPosition = _mainCamera.ScreenToWorldPoint(new Vector3(middleCenterScreenPoint.x, middleCenterScreenPoint.y, 1));
            _panelSize = new Vector2(Vector3.Distance(middleLeftWorldPoint, middleRightWorldPoint), Vector3.Distance(upperCenterWorldPoint, lowerCenterWorldPoint));

            _cameraUp = _mainCamera.transform.up;
            _cameraRight = _mainCamera.transform.right;
            // The negated forward axis is the rotation axis used to turn camera right onto a panel
            // diagonal.
            var cameraForward = -_mainCamera.transform.forward;

            _angleY = Mathf.Atan2(_panelSize.x, _panelSize.y) * Mathf.Rad2Deg;
            Vector3 regulatoryAxis = Vector3.zero;

            // Only the four corner directions set the edge directions. Any other direction leaves
            // _xDirection and _yDirection as they were and regulatoryAxis at zero, so the anchor
            // falls on the panel centre.
            switch (scaleGizmoInfo.operateDirection)
            {
                //左上
                case GizmoOperateDirection.UpperLeft:
                    _xDirection = GizmoOperateDirection.MiddleLeft;
                    _yDirection = GizmoOperateDirection.UpperCenter;

                    // Turning camera right by angleY plus or minus 90 degrees lines it up with a
                    // panel diagonal; the four corners use mirrored angles of this rotation.
                    regulatoryAxis = Quaternion.AngleAxis(-_angleY - 90, cameraForward) * _cameraRight;
                    break;
                //右上
                case GizmoOperateDirection.UpperRight:
                    _xDirection = GizmoOperateDirection.MiddleRight;
                    _yDirection = GizmoOperateDirection.UpperCenter;

                    regulatoryAxis = Quaternion.AngleAxis(-(90 - _angleY), cameraForward) * _cameraRight;
                    break;
                //左下
                case GizmoOperateDirection.LowerLeft:
                    _xDirection = GizmoOperateDirection.MiddleLeft;
                    _yDirection = GizmoOperateDirection.LowerCenter;

                    regulatoryAxis = Quaternion.AngleAxis(_angleY + 90, cameraForward) * _cameraRight;
                    break;
                //右下
                case GizmoOperateDirection.LowerRight:
                    _xDirection = GizmoOperateDirection.MiddleRight;
                    _yDirection = GizmoOperateDirection.LowerCenter;

                    regulatoryAxis = Quaternion.AngleAxis(90 - _angleY, cameraForward) * _cameraRight;
                    break;
            }

            //计算支点坐标
            var panelDiagonalLength = Mathf.Sqrt(Mathf.Pow(_panelSize.x, 2) + Mathf.Pow(_panelSize.y, 2));
            // The anchor sits half a diagonal from the centre along regulatoryAxis, which places
            // it at a panel corner. For a 2 by 2 panel the diagonal is about 2.83, so the anchor
            // lies about 1.41 from the centre.
            _anchorPosition = _panelPosition - regulatoryAxis * panelDiagonalLength * 0.5f;

            //初始化x轴缩放类
            _axisXScale = new AxisScale();
            _axisXScale.IgnoreZAxis = true;
            // The same info object goes to both helpers. Its operateDirection is switched to each
            // helper's edge before that helper's mouse-down call and restored to the grabbed
            // handle below.
            scaleGizmoInfo.operateDirection = _xDirection;

            //事件监听
            _axisXScale.onGizmoDrag.AddListener(OnAxisDraging);
            _axisXScale.OnMouseDownEvent(scaleGizmoInfo);

            //初始化y轴缩放类
            _axisYScale = new AxisScale();
            _axisYScale.IgnoreZAxis = true;
            scaleGizmoInfo.operateDirection = _yDirection;

            //事件监听
            _axisYScale.onGizmoDrag.AddListener(OnAxisDraging);
            _axisYScale.OnMouseDownEvent(scaleGizmoInfo);

            _dicOriginalScaleObjInfo = new Dictionary<GameObject, GizmoTransfromInfo>();
            _tempDicPrevScaleObjInfo = new Dictionary<GameObject, GizmoTransfromInfo>();

            //操作方向还原
            scaleGizmoInfo.operateDirection = _operateDirection;

            for (int i = 0; i < scaleGizmoInfo.allObjs.Length; i++)
            {
                _dicOriginalScaleObjInfo[info.allObjs[i]] = GizmoGeneral.ParseTransfromInfo(info.allObjs[i].transform);
                // The down event passes the current local scale as both the before and the after
                // value, since nothing has changed yet.
                _onGizmoDown.Invoke(info.allObjs[i], info.allObjs[i].transform.localScale, info.allObjs[i].transform.localScale);
            }
        }

        public override void OnMouseDragEvent(GizmoInfo info)
        {
            ScaleGizmoInfo scaleGizmoInfo = info as ScaleGizmoInfo;

            for (int i = 0; i < scaleGizmoInfo.allObjs.Length; i++)
            {
                // Snapshot of every object before this step's changes, read again below for the
                // drag event.
                _tempDicPrevScaleObjInfo[info.allObjs[i]] = GizmoGeneral.ParseTransfromInfo(info.allObjs[i].transform);
            }

            //缩放信息
            _dicScale = new Dictionary<Transform, FloatChange>();

            //物体Bounds缓存
            scaleGizmoInfo.dicBoundsInfo = new Dictionary<Transform, BoundsInfo>();
            // Bounds of every object are computed once per step and stored on the info object,
            // which both helper calls then receive.
            for (int i = 0; i < scaleGizmoInfo.allObjs.Length; i++)
            {
                scaleGizmoInfo.dicBoundsInfo[scaleGizmoInfo.allObjs[i].transform] = MeshHelper.CalcScalePoints(scaleGizmoInfo.allObjs[i].transform);
            }

            //判断是沿着x轴缩放还是沿着y轴缩放
            Ray ray = _mainCamera.ScreenPointToRay(Input.mousePosition);

            Vector3 intersectPoint;
            // Point where the mouse ray meets the plane through the panel centre facing along the
            // camera's forward axis, the same plane the anchor lies on.
            MathfHelper.CalPlaneLineIntersectPoint(_mainCamera.transform.forward, _panelPosition, ray.direction, ray.origin, out intersectPoint);

            Vector3 anchorToMousePosition = intersectPoint - _anchorPosition;

            var width = Vector3.Project(anchorToMousePosition, _cameraRight).magnitude;
            var height = Vector3.Project(anchorToMousePosition, _cameraUp).magnitude;

            // Dividing by panel size decides the leading axis. On a 2 by 1 panel, an offset of 1
            // across and 0.8 up gives 0.5 against 0.8, so the vertical helper leads. A tie goes to
            // the horizontal helper.
            if ((width / _panelSize.x) >= (height / _panelSize.y))
            {
                // The leading helper runs with the flag false, so OnAxisDraging records its
                // changes in _dicScale. The follower then runs with the flag true and receives the
                // same dictionary object, which now holds those changes.
                _isSetUniformScale = false;

                scaleGizmoInfo.operateDirection = _xDirection;
                scaleGizmoInfo.dicScaleInfo = _dicScale;

                _currentAxisScale = _axisXScale;
                _axisXScale.OnMouseDragEvent(scaleGizmoInfo);

                _isSetUniformScale = true;

                scaleGizmoInfo.operateDirection = _yDirection;
                scaleGizmoInfo.dicScaleInfo = _dicScale;

                _axisYScale.OnMouseDragEvent(scaleGizmoInfo);
            }
            else
            {
                _isSetUniformScale = false;

                scaleGizmoInfo.operateDirection = _yDirection;
                scaleGizmoInfo.dicScaleInfo = _dicScale;

                _currentAxisScale = _axisYScale;
                _axisYScale.OnMouseDragEvent(scaleGizmoInfo);

                _isSetUniformScale = true;

                scaleGizmoInfo.operateDirection = _xDirection;
                scaleGizmoInfo.dicScaleInfo = _dicScale;

                _axisXScale.OnMouseDragEvent(scaleGizmoInfo);
            }

            //操作方向还原
            scaleGizmoInfo.operateDirection = _operateDirection;

            for (int i = 0; i < scaleGizmoInfo.allObjs.Length; i++)
            {
                GizmoTransfromInfo prevInfo;
                // prevInfo comes from the snapshot taken at the start of this step, so the event
                // carries this step's before and after scale.
                _tempDicPrevScaleObjInfo.TryGetValue(scaleGizmoInfo.allObjs[i],out prevInfo);
                _onGizmoDrag.Invoke(info.allObjs[i], prevInfo.localScale, GizmoGeneral.ParseTransfromInfo(info.allObjs[i].transform).localScale);
            }
        }

        public override void OnMouseUpEvent(GizmoInfo info)
        {
            ScaleGizmoInfo scaleGizmoInfo = info as ScaleGizmoInfo;

            // Each helper receives its own edge direction for mouse up, as it did on mouse down.
            scaleGizmoInfo.operateDirection = _xDirection;
            _axisXScale.OnMouseUpEvent(scaleGizmoInfo);

            scaleGizmoInfo.operateDirection = _yDirection;
            _axisYScale.OnMouseUpEvent(scaleGizmoInfo);

            //操作方向还原
            scaleGizmoInfo.operateDirection = _operateDirection;

            for (var i = 0; i < scaleGizmoInfo.allObjs.Length; i++)
            {
                GizmoTransfromInfo _originalTransfromInfo;
                _dicOriginalScaleObjInfo.TryGetValue(scaleGizmoInfo.allObjs[i], out _originalTransfromInfo);
                // The up event reports the scale from mouse down against the final scale, covering
                // the whole gesture.
                _onGizmoUp.Invoke(info.allObjs[i], _originalTransfromInfo.localScale, GizmoGeneral.ParseTransfromInfo(info.allObjs[i].transform).localScale);
            }
        }

        #endregion

        #region 私有函数

        /// <summary>
        /// Callback from a helper's drag. It receives the object's scale before and after that
        /// helper's change and applies the matching change to the other dimension. It acts only
        /// while _isSetUniformScale is false, that is, for the leading helper.
        /// </summary>
        private void OnAxisDraging(GameObject obj, Vector3 prevScale, Vector3 afterScale)
        {
            if (!_isSetUniformScale)
            {
                var controlTran = obj.transform;

                var isChangeProperty = false;

                if (prevScale != afterScale)
                {
                    var localScaleSign = Vector2.one;

                    // Looks up the other helper's record for the same transform. If that record
                    // marks the object as not scalable, the method returns without recording
                    // anything; otherwise its localScale supplies the signs. With no record the
                    // signs stay (1, 1).
                    if (_currentAxisScale != null && _currentAxisScale.ScaleInfo != null)
                    {
                        AxisScale anotherScaleObj = _axisXScale == _currentAxisScale ? _axisYScale : _axisXScale;

                        for (int k = 0; k < anotherScaleObj.ScaleInfo.Count; k++)
                        {
                            if (anotherScaleObj.ScaleInfo[k].controlTran == controlTran)
                            {
                                if (!anotherScaleObj.ScaleInfo[k].isCanScale)
                                {
                                    return;
                                }
                                else
                                {
                                    localScaleSign = anotherScaleObj.ScaleInfo[k].localScale;
                                    break;
                                }
                            }
                        }
                    }

                    var rectTransform = controlTran as RectTransform;

                    // A change in x resizes y by the same ratio. x is checked first, so when both
                    // change only y follows. Example: prevScale.x 2, afterScale.x 3 and a local y
                    // of 4 give a y magnitude of 6.
                    if (prevScale.x != afterScale.x)
                    {
                        // The sign is that of local x times the other helper's x sign, negated
                        // when that helper's y sign is negative; zero counts as positive.
                        var newSign = controlTran.localScale.x * localScaleSign.x >= 0 ? 1 : -1;

                        if (localScaleSign.y < 0)
                        {
                            newSign = -newSign;
                        }

                        float old;

                        // Plain transforms carry size in localScale, so y is scaled there and the
                        // old and new local y are stored.
                        if (rectTransform == null)
                        {
                            old = controlTran.localScale.y;
                            controlTran.localScale = new Vector3(controlTran.localScale.x, newSign * Mathf.Abs(afterScale.x / prevScale.x * controlTran.localScale.y), controlTran.localScale.z);
                            _dicScale[controlTran] = new FloatChange(old, controlTran.localScale.y);
                            isChangeProperty = true;
                        }
                        else
                        {
                            old = rectTransform.sizeDelta.y;
                            // A RectTransform's size lives in sizeDelta. old is sizeDelta.y
                            // carrying the sign of local y, the new size is kept positive, and the
                            // sign moves into localScale.y with its magnitude unchanged.
                            old = controlTran.localScale.y >= 0 ? rectTransform.sizeDelta.y : -rectTransform.sizeDelta.y;
                            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, Mathf.Abs(afterScale.x / prevScale.x * rectTransform.sizeDelta.y));
                            // The stored new value carries newSign, so the record holds mirroring
                            // as well as size.
                            _dicScale[controlTran] = new FloatChange(old, rectTransform.sizeDelta.y * newSign);
                            isChangeProperty = true;
                            controlTran.localScale = new Vector3(controlTran.localScale.x, newSign * Mathf.Abs(controlTran.localScale.y), controlTran.localScale.z);
                        }
                    }
                    else if (prevScale.y != afterScale.y)
                    {
                        var newSign = controlTran.localScale.y * localScaleSign.y >= 0 ? 1 : -1;

                        if (localScaleSign.x < 0)
                        {
                            newSign = -newSign;
                        }

                        float old;

                        if (rectTransform == null)
                        {
                            old = controlTran.localScale.x;
                            controlTran.localScale = new Vector3(newSign * Mathf.Abs(afterScale.y / prevScale.y * controlTran.localScale.x), controlTran.localScale.y, controlTran.localScale.z);
                            _dicScale[controlTran] = new FloatChange(old, controlTran.localScale.x);
                            isChangeProperty = true;
                        }
                        else
                        {
                            old = controlTran.localScale.x >= 0 ? rectTransform.sizeDelta.x : -rectTransform.sizeDelta.x;
                            rectTransform.sizeDelta = new Vector2(Mathf.Abs(afterScale.y / prevScale.y * rectTransform.sizeDelta.x), rectTransform.sizeDelta.y);
                            _dicScale[controlTran] = new FloatChange(old, rectTransform.sizeDelta.x * newSign);
                            isChangeProperty = true;
                            controlTran.localScale = new Vector3(newSign * Mathf.Abs(controlTran.localScale.x), controlTran.localScale.y, controlTran.localScale.z);
                        }
                    }
                }

                // No change was applied because the scales were equal, so a ratio of 1 is recorded
                // and the follower sees no growth for this transform.
                if (!isChangeProperty)
                {
                    _dicScale[controlTran] = new FloatChange(1f, 1f);
                }
            }
        }

        #endregion
    }
}

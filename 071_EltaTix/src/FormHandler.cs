/*
 * Mouse handler for form components: forwards pointer and drag events to a MouseEventHandler on
 * the same object after the base handling, and turns scaling into a preview. During a scale, a
 * half-transparent image on a world-space canvas takes the size and position changes while the
 * form itself is held at its starting position and size. When scaling ends the form is resized
 * once to the preview size, moved to the preview position, and the preview is destroyed. Selection
 * tests always report a hit.
 */
using System;
using System.Collections.Generic;
using BasicOperation;
using SylaTec;
using PriviZo.DataProvider.BaseData;
using PriviZo.Form;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MouseEventHandler = PriviZo.Form.MouseEventHandler;

namespace EltaTix
{
    public sealed class FormHandler : PPTMouseEventHandler
    {
        /// <summary>
        /// Frame number of the last handled begin-drag; a second begin-drag in the same frame is
        /// dropped, so onBeginDrag and the forwarded OnBeginDrag fire at most once per frame.
        /// </summary>
        private int _beginDragFrameCount = 0;

        public Action onBeginDrag;
        public Action onEndDrag;

        private MouseEventHandler _mouseEventHandler;
        /// <summary>
        /// Fetched with GetComponent on first use and cached; if none is found the field stays
        /// null, the lookup repeats on each access, and events get only the base handling.
        /// </summary>
        private MouseEventHandler mouseEventHandler
        {
            get
            {
                if (_mouseEventHandler == null)
                {
                    _mouseEventHandler = GetComponent<MouseEventHandler>();
                }

                return _mouseEventHandler;
            }
        }

        // 物件相关
        private RectTransform _formScaleImgRT = null;
        private GameObject _formScaleCanvas;
        private Vector3 _formPrevPosition;
        private Vector2 _formPrevSize;
        /// <summary>
        /// Z offset for the preview canvas and image; OnScalingOver adds it back through the
        /// image's TransformVector when placing the form.
        /// </summary>
        private float _imgZPosOffset = -1;
        
        #region IMouseAction

        public override bool IsGameObjectSelected(Vector3 screenPoint, Camera selectCam, out Vector3 selectionWorldPoint, bool bPreciseInterSect = false)
        {
            selectionWorldPoint = Vector3.zero;
            return true;
        }

        public override bool IsGameObjectSelectedInBox(Vector2 rectStart, Vector2 rectEnd, Camera cam)
        {
            return true;
        }

        #endregion

        #region IMouseEvent

        public override void OnPointerEnterPrecisely(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.OnPointerEnterPrecisely(eventData);

            var formMouseEventHandler = mouseEventHandler;
            if (formMouseEventHandler != null)
            {
                formMouseEventHandler.OnPointerEnter(eventData);
            }
        }

        public override void OnPointerExitPrecisely(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.OnPointerExitPrecisely(eventData);

            var formMouseEventHandler = mouseEventHandler;
            if (formMouseEventHandler != null)
            {
                formMouseEventHandler.OnPointerExit(eventData);
            }
        }

        public override void OnPointerDownPrecisely(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.OnPointerDownPrecisely(eventData);

            var formMouseEventHandler = mouseEventHandler;
            if (formMouseEventHandler != null)
            {
                formMouseEventHandler.OnPointerDown(eventData);
            }
        }

        public override void OnPointerUpPrecisely(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.OnPointerUpPrecisely(eventData);

            var formMouseEventHandler = mouseEventHandler;
            if (formMouseEventHandler != null)
            {
                formMouseEventHandler.OnPointerUp(eventData);
            }
        }

        public override void OnBeginDragPrecisely(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (_beginDragFrameCount == Time.frameCount)
            {
                return;
            }

            base.OnBeginDragPrecisely(eventData);

            var formMouseEventHandler = mouseEventHandler;
            if (formMouseEventHandler != null)
            {
                formMouseEventHandler.OnBeginDrag(eventData);
            }

            _beginDragFrameCount = Time.frameCount;
            if (onBeginDrag != null)
            {
                onBeginDrag();
            }
        }

        public override void OnDragPrecisely(PointerEventData eventData)
        {
            var formMouseEventHandler = mouseEventHandler;
            // 面板自身还没有注册到事件系统中的，如果遇到Di投送将会报错，这里进入时，handler应该都存在的。不会死循环
            if (formMouseEventHandler == null)
            {
                base.OnDragPrecisely(eventData);
                return;
            }

            if (this.enabled && formMouseEventHandler.enabled && formMouseEventHandler.interactableDrag)
            {
                base.OnDragPrecisely(eventData);
                formMouseEventHandler.OnDrag(eventData);
            }
        }

        public override void OnEndDragPrecisely(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.OnEndDragPrecisely(eventData);

            var formMouseEventHandler = mouseEventHandler;
            if (formMouseEventHandler != null)
            {
                formMouseEventHandler.OnEndDrag(eventData);
            }

            if (onEndDrag != null)
            {
                onEndDrag();
            }
        }

        #endregion

        #region 缩放逻辑
        public override void OnScaleDownEvent(GizmoInfo scaleGizmoInfo, int objIndex)
        {
            // Does nothing when the gizmo info is null or objIndex is beyond allObjs. The canvas
            // and preview image are built once and reused until OnScalingOver clears them.
            if (scaleGizmoInfo != null && scaleGizmoInfo.allObjs.Length > objIndex)
            {
                if (!_formScaleImgRT)
                {
                    _formScaleCanvas = new GameObject("Canvas", typeof(Canvas));
                    var canvas = _formScaleCanvas.GetComponent<Canvas>();
                    canvas.renderMode = RenderMode.WorldSpace;

                    var scaleImgGo = DefaultControls.CreateImage(new DefaultControls.Resources());
                    CanvasGroup canvasGroup = scaleImgGo.GetOrAddComponent<CanvasGroup>();
                    canvasGroup.alpha = 0.5f;

                    _formScaleImgRT = scaleImgGo.transform as RectTransform;
                }

                GameObject obj = scaleGizmoInfo.allObjs[objIndex];
                RectTransform objRt = obj.transform as RectTransform;
                // The scaled object fades to 0.8 alpha through a CanvasGroup that OnScalingOver
                // removes afterwards; the preview image uses 0.5.
                CanvasGroup objCanvasGroup = obj.GetOrAddComponent<CanvasGroup>();
                objCanvasGroup.alpha = 0.8f;

                _formScaleCanvas.transform.SetParent(objRt.parent, false);
                #region 解决缩放面板时中心移动问题
                ((RectTransform)_formScaleCanvas.transform).anchoredPosition3D = new Vector3(0, 0, _imgZPosOffset);
                #endregion
                _formScaleImgRT.SetParent(_formScaleCanvas.transform, false);

                // Start size and world position are kept so that OnScalingObject can both shift
                // the preview and reset the form on each step.
                _formScaleImgRT.sizeDelta = _formPrevSize = objRt.sizeDelta;
                _formScaleImgRT.position = _formPrevPosition = objRt.position;
                _formScaleImgRT.anchoredPosition3D = new Vector3(_formScaleImgRT.anchoredPosition3D.x, _formScaleImgRT.anchoredPosition3D.y, _formScaleImgRT.anchoredPosition3D.z + _imgZPosOffset);
                _formScaleImgRT.rotation = objRt.rotation;
                _formScaleImgRT.localScale = objRt.localScale;
            }
        }

        public override void OnScalingObject(BaseInstance item, Vector2 prevScale, Vector2 afterScale, GizmoOperateDirection operateDirection)
        {
            // Per step the preview size grows by the scale delta, e.g. prev (200,100) to after
            // (220,100) adds 20 to its width; the form's drift from its start position is added to
            // the preview, then the form is put back to its start position and size, so only the
            // preview visibly changes.
            if (_formScaleImgRT)
            {
                _formScaleImgRT.sizeDelta += afterScale - prevScale;
                _formScaleImgRT.position += item.Root.transform.position - _formPrevPosition;

                item.Root.transform.position = _formPrevPosition;
                (item.Root.transform as RectTransform).sizeDelta = _formPrevSize;
            }
        }

        public override void OnScalingOver(BaseInstance item, GizmoOperateDirection operateDirection)
        {
            base.OnScalingOver(item, operateDirection);

            if (_formScaleImgRT)
            {
                // Passes the preview size to FormDisplayManager.RefreshSize, then places the form
                // at the preview position shifted back along the image's own Z by the offset.
                var instance = item as ItemFormComp;
                // 刷新表单数据
                FormDisplayManager.Instance.RefreshSize(instance, _formScaleImgRT.sizeDelta, true);
                instance.Root.transform.position = _formScaleImgRT.position + _formScaleImgRT.TransformVector(new Vector3(0, 0, -_imgZPosOffset));
                CanvasGroup compent = instance.Root.GetComponent<CanvasGroup>();
                if (compent != null)
                {
                    UnityEngine.Object.Destroy(compent);
                }


                // Clearing the fields makes the next OnScaleDownEvent build a new preview; the
                // image is a child of the canvas, so destroying the canvas removes it too.
                _formScaleImgRT = null;
                UnityEngine.Object.Destroy(_formScaleCanvas);
                _formScaleCanvas = null;
            }
        }

        #endregion

        public override OperateGizmoTypes GetOperateGizmoType()
        {
            return OperateGizmoTypes.OperateMF_Scale;
        }

        public override ObjectType GetObjectType()
        {
            return ObjectType.ItemsInRunningPage;
        }

        /// <summary>
        /// 重写是否支持反选。多物件的反选需要转成单选
        /// </summary>
        /// <returns></returns>
        public override bool IsSupportReverseSelection()
        {
            // Returns true only when more than one object is selected; a null list or a single
            // selection gives false.
            List<GameObject> selectList = SelectionManager.Instance.SelectedGameObjectList;
            return selectList != null && selectList.Count > 1;
        }
    }
}

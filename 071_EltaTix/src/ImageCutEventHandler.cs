/*
 * Handles pointer, drag and gizmo-scale events on the image-cut frame while an image cut is being
 * edited, and turns each drag or scale of the frame into one undo step. A drag start stores a new
 * UndoRedoItemCutFrameOperation on the shared ImageCutEditController resolved from the container.
 * The drag end or the gizmo's scale-over event then closes that record against the frame's
 * RectTransform, pushes it to UndoRedoManager and clears the field, so a begin must come before an
 * end for a step to be recorded. Hit tests always report a hit, focus changes confirm the cut, and
 * pointer enter and exit push and pop a move cursor.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using BasicOperation;
using SylaTec;
using PriviZo.ItemCut;
using PriviZo.DataProvider.BaseData;
using EltaTix.UndoRedoOperations;
using PriviZo.UndoRedo;
using GalroRo;
using EltaTix.CursorSystem;
using Autofac;
using Autofac.Core;
using GizmoOperateDirection = PriviZo.Form.GizmoOperateDirection;

namespace EltaTix
{
    /// <summary>
    /// Image cut event handler.
    /// </summary>
    internal class ImageCutEventHandler : PPTMouseEventHandler, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Reports every point as a hit with a zero world point, so the frame counts as selected
        /// wherever the pointer test is made.
        /// </summary>
        public override bool IsGameObjectSelected(Vector3 screenPoint, Camera selectCam, out Vector3 selectionWorldPoint, bool bPreciseInterSect = false)
        {
            selectionWorldPoint = Vector3.zero;
            return true;
        }

        /// <summary>
        /// Box selection likewise always includes the frame.
        /// </summary>
        public override bool IsGameObjectSelectedInBox(Vector2 rectStart, Vector2 rectEnd, Camera cam)
        {
            return true;
        }
              
        protected override void OnDisable()
        {
            base.OnDisable();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// 由Gizmo告诉所有的item已经缩放完毕
        /// </summary>
        public override void OnScalingOver(BaseInstance item, GizmoOperateDirection operateDirection)
        {
            Transform curTran;
            curTran= gameObject.transform;
            if (null != curTran)
            {
                // The undo record is closed only while a cut instance exists; a null operation
                // field on the controller means no step is open, and nothing is added.
                ImageCutInstance curCutItem = ImageCutManager.Instance.CurentCutInstance;
                if (null != curCutItem)
                {
                    var imageCutEditController = DependencyInjection.Container.Resolve<ImageCutEditController>();
                    if (null != imageCutEditController.imageCutFrameOpertion)
                    {
                        // EndRecord must run before AddOperation so the stored step holds the
                        // frame's final rect; clearing the field afterwards stops a later drag end
                        // or scale-over from adding the same step a second time.
                        imageCutEditController.imageCutFrameOpertion.EndRecord(curTran as RectTransform);
                        UndoRedoManager.Instance.AddOperation(imageCutEditController.imageCutFrameOpertion);
                        imageCutEditController.imageCutFrameOpertion = null;

                    }
                }
            }
        }

        /// <summary>
        /// 精细的拖动 -开始 单个item的
        /// </summary>
        public override void OnBeginDragPrecisely(PointerEventData eventData)
        {
            base.OnBeginDragPrecisely(eventData);
            Transform curTran;
            curTran = gameObject.transform;
            if (null != curTran)
            {
                ImageCutInstance curCutItem = ImageCutManager.Instance.CurentCutInstance;
                if (null != curCutItem)
                {
                    var imageCutEditController = DependencyInjection.Container.Resolve<ImageCutEditController>();
                    // Creating the record here captures the frame's RectTransform before it moves;
                    // a new drag replaces any record still held in the controller.
                    imageCutEditController.imageCutFrameOpertion = new UndoRedoItemCutFrameOperation(curTran as RectTransform);
                }
            }
        }

        /// <summary>
        /// 精细的拖动 -单个item的
        /// </summary>
        public override void OnEndDragPrecisely(PointerEventData eventData)
        {
            base.OnEndDragPrecisely(eventData);
            Transform curTran;
            curTran = gameObject.transform;
            if (null != curTran)
            {
                // Unlike the drag start, no active cut is required here; only the null check on
                // the held record decides whether an undo step is added.
                var imageCutEditController = DependencyInjection.Container.Resolve<ImageCutEditController>();
                // AdjustShapeLocalPos runs before the record is closed, so whatever it changes on
                // the frame becomes part of the recorded end state.
                imageCutEditController.AdjustShapeLocalPos(curTran);
                if (null != imageCutEditController.imageCutFrameOpertion)
                {
                    imageCutEditController.imageCutFrameOpertion.EndRecord(curTran as RectTransform);
                    UndoRedoManager.Instance.AddOperation(imageCutEditController.imageCutFrameOpertion);
                    imageCutEditController.imageCutFrameOpertion = null;

                }
            }
        }

        /// <summary>
        /// Unity calls this on both focus gain and focus loss; focusStatus is not read, so either
        /// change confirms the cut with CutOperateType.None unless the controller is showing its
        /// alert box.
        /// </summary>
        private void OnApplicationFocus(bool focusStatus)
        {
            if (!DependencyInjection.Container.Resolve<ImageCutEditController>().IsShowAlertBox)
            {
                DependencyInjection.Container.Resolve<ImageCutEditController>().ConfirmCut(ImageCutEditController.CutOperateType.None, false, false, false);

            }
        }

        /// <summary>
        /// The move cursor is pushed only while a cut instance exists, and exit pops it under the
        /// same condition.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            ImageCutInstance curCutItem = ImageCutManager.Instance.CurentCutInstance;
            if (null != curCutItem)
            {
                SetSelectFieldCursor(true, gameObject);
            }

        }

        public void OnPointerExit(PointerEventData eventData)
        {
            ImageCutInstance curCutItem = ImageCutManager.Instance.CurentCutInstance;
            if (null != curCutItem)
            {
                SetSelectFieldCursor(false, gameObject);
            }
        }


        /// <summary>
        /// When isTrue, enqueues a SizeAll cursor bound to the given object at priority 50;
        /// otherwise dequeues the SizeAll style from CursorManager.
        /// </summary>
        public void SetSelectFieldCursor(bool isTrue, GameObject gameObject)
        {
            if (isTrue)
            {
                CursorManager.Enqueue(new CursorInfo
                {
                    cursorStyle = CursorStyle.SizeAll,
                    bindObj = gameObject,
                    priority = 50,
                });
            }
            else
            {
                CursorManager.Dequeue(CursorStyle.SizeAll);
            }
        }

    }
}

/*
 * Base mouse handler shared by the item handlers here. It extends MouseEventHandler with IScaleing
 * callbacks, whose defaults do nothing, and with one optional delegate per precise pointer or drag
 * event, so an item's owner can hook events without subclassing. Each override calls the base
 * handler first and then the delegate if one is set. Rotation release and drag end also report
 * statistic events. The gizmo type is the camera gizmo, and the object type depends on whether the
 * object has a RectTransform.
 */
using BasicOperation;
using UnityEngine;
using UnityEngine.EventSystems;
using GizmoOperateDirection = PriviZo.Form.GizmoOperateDirection;
using PrevScaleInfo = PriviZo.ShapeComponent.PrevScaleInfo;

namespace EltaTix
{
    public class PPTMouseEventHandler : MouseEventHandler, IScaleing
    {
        /// <summary>
        /// 对应itemGO的eventTrigger的OnPointerDown
        /// </summary>
        public System.Action<PointerEventData> onPointerDownAction;
        /// <summary>
        /// 对应itemGO的eventTrigger的OnPointerUp
        /// </summary>
        public System.Action<PointerEventData> onPointerUpAction;
        /// <summary>
        /// 对应itemGO的eventTrigger的OnPointerEnter
        /// </summary>
        public System.Action<PointerEventData> onEnterAction;
        /// <summary>
        /// 对应itemGO的eventTrigger的OnPointerExit
        /// </summary>
        public System.Action<PointerEventData> onExitAction;
        /// <summary>
        /// 对应itemGO的eventTrigger的OnBeginDrag
        /// </summary>
        public System.Action<PointerEventData> onBeginDragAction;
        /// <summary>
        /// 对应itemGO的eventTrigger的OnEndDrag
        /// </summary>
        public System.Action<PointerEventData> onEndDragAction;
        /// <summary>
        /// 对应itemGO的eventTrigger的mouse over事件
        /// </summary>
        public System.Action onOverAction;

        #region IScaleing Members
        /// <summary>
        /// The default returns a fresh PrevScaleInfo, and the scaling and rotating callbacks below
        /// are empty, so subclasses override only the ones they need.
        /// </summary>
        public virtual PrevScaleInfo OnPrevScalingObject(PriviZo.DataProvider.BaseData.BaseInstance item, GizmoOperateDirection dragDirection)
        {
            PrevScaleInfo info = new PrevScaleInfo();
            return info;
        }

        public virtual void OnScalingObject(PriviZo.DataProvider.BaseData.BaseInstance item, Vector2 prevScale, Vector2 afterScale, GizmoOperateDirection operateDirection)
        {

        }

        /// <summary>
        /// 由Gizmo告诉所有item已经缩放完毕
        /// </summary>
        public virtual void OnScalingOver(PriviZo.DataProvider.BaseData.BaseInstance item, GizmoOperateDirection operateDirection)
        {

        }
        /// <summary>
        /// 由Gizmo告诉所有的item正在旋转
        /// </summary>
        public virtual void OnRotatingObject(PriviZo.DataProvider.BaseData.BaseInstance item)
        {

        }

        public override void OnRotateUpEvent(GizmoInfo rotateGizmoInfo)
        {
            base.OnRotateUpEvent(rotateGizmoInfo);

            // Only the X, Y and Z axis controls send a rotation statistic; any other control type
            // sends nothing.
            switch (rotateGizmoInfo.controlType)
            {
                case GizmoControlType.XAxis: PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.MainStageArea_RoteteItemByX]); break;
                case GizmoControlType.YAxis: PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.MainStageArea_RoteteItemByY]); break;
                case GizmoControlType.ZAxis: PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.MainStageArea_RoteteItemByZ]); break;
            }
        }
        #endregion

        #region 拖动操作

        /// <summary>
        ///精细的拖动 -开始 单个item的
        /// </summary>
        public override void OnBeginDragPrecisely(PointerEventData eventData)
        {
            base.OnBeginDragPrecisely(eventData);

            // The module's drag-start event fires after the base handler and before
            // onBeginDragAction, so module listeners see the drag before item-level hooks do.
            BasicOperationModule.Instance.OnMouseStartDragInvoke();

            if(onBeginDragAction != null)
            {
                onBeginDragAction(eventData);
            }
        }


        /// <summary>
        /// 精细的拖动 -结束 单个item的
        /// </summary>
        public override void OnEndDragPrecisely(PointerEventData eventData)
        {
            base.OnEndDragPrecisely(eventData);

            BasicOperationModule.Instance.OnMouseEndDragInvoke();

            if(onEndDragAction != null)
            {
                onEndDragAction(eventData);
            }

            // The move statistic is sent on every drag end, after the delegate has run.
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.MainStageArea_MoveItem]);
        }

        #endregion

        #region IPointerEnterHandler, IPointerDownHandler Members

        /// <summary>
        /// Enter, exit, over, down and up follow the same order as the drag events: the base
        /// handler first, then the delegate only if it is not null.
        /// </summary>
        public override void OnPointerEnterPrecisely(PointerEventData eventData)
        {
            base.OnPointerEnterPrecisely(eventData);

            if(onEnterAction != null)
            {
                onEnterAction(eventData);
            }
        }

        public override void OnPointerExitPrecisely(PointerEventData eventData)
        {
            base.OnPointerExitPrecisely(eventData);

            if(onExitAction != null)
            {
                onExitAction(eventData);
            }
        }

        public override void OnMouseOverItem()
        {
            base.OnMouseOverItem();
            if (onOverAction != null) {
                onOverAction();
            }
        }

        public override void OnPointerDownPrecisely(PointerEventData eventData)
        {
            base.OnPointerDownPrecisely(eventData);

            if(onPointerDownAction != null)
            {
                onPointerDownAction(eventData);
            }
        }

        public override void OnPointerUpPrecisely(PointerEventData eventData)
        {
            base.OnPointerUpPrecisely(eventData);

            if (onPointerUpAction != null) {
                onPointerUpAction(eventData);
            }
        }

        #endregion

        /// <summary>
        /// Subclasses may override this; the handlers here that do so also return CameraGizmo.
        /// </summary>
        public override OperateGizmoTypes GetOperateGizmoType()
        {
            return OperateGizmoTypes.CameraGizmo;
        }

        /// <summary>
        /// Any RectTransform on this object makes it Object2D; without one it is Object3D.
        /// </summary>
        public override ObjectType GetObjectType()
        {
            //屏幕空间下Object2D（在Text，Rawimage，Image字段选择器最高层将GetObjectType赋值给GizmoContainer类中的ObjectType字段确定所有Object范围）
            return GetComponent<RectTransform>() != null ? ObjectType.Object2D : ObjectType.Object3D;
        }
    }
}

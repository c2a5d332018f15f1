/*
 * Mouse handler for dynamic number items: any point or box selection test counts as a hit, the
 * object type is reported as items in the running page, scaling refreshes the number's size after
 * the base step, and the base automatic dynamic-model handling is replaced with nothing.
 */
using UnityEngine;
using BasicOperation;
using PriviZo.DataProvider.BaseData;
using PriviZo.DynamicNumber;
using GizmoOperateDirection = PriviZo.Form.GizmoOperateDirection;

namespace EltaTix
{
    /// <summary>
    /// 动态数字处理触发
    /// </summary>
    internal sealed class DynamicNumberHandler : PPTMouseEventHandler
    {
        public override bool IsGameObjectSelected(Vector3 screenPoint, Camera selectCam, out Vector3 selectionWorldPoint, bool bPreciseInterSect = false)
        {
            selectionWorldPoint = Vector3.zero;
            return true;
        }

        public override bool IsGameObjectSelectedInBox(Vector2 rectStart, Vector2 rectEnd, Camera cam)
        {
            return true;
        }

        public override ObjectType GetObjectType()
        {
            return ObjectType.ItemsInRunningPage;
        }

        public override void OnScalingObject(BaseInstance item, Vector2 prevScale, Vector2 afterScale, GizmoOperateDirection operateDirection)
        {
            // RefreshSize runs after the base step; items that are not ItemDynamicNumber get only
            // the base step.
            base.OnScalingObject(item, prevScale, afterScale, operateDirection);
            
            var dynamicNumber = item as ItemDynamicNumber;
            if (dynamicNumber != null)
            {
                dynamicNumber.RefreshSize();
            }
        }

        protected override void AutoDealDynamicModel()
        {
            //无论是否服务器控制，都不处理
        }
    }
}

/*
 * Gizmo scaling callbacks for a BaseInstance: before scaling returns PrevScaleInfo, during gets
 * old and new scale, and end marks completion.
 */
using PriviZo.DataProvider.BaseData;
using UnityEngine;

namespace EltaTix
{
	public interface IScaleing
	{
		PriviZo.ShapeComponent.PrevScaleInfo OnPrevScalingObject(BaseInstance item, PriviZo.Form.GizmoOperateDirection dragDirection);
		void OnScalingObject(BaseInstance item, Vector2 prevScale, Vector2 afterScale, PriviZo.Form.GizmoOperateDirection operateDirection);
		void OnScalingOver(BaseInstance item, PriviZo.Form.GizmoOperateDirection operateDirection);
	}
}

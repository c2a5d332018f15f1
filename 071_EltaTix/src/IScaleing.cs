using PriviZo.DataProvider.BaseData;
using UnityEngine;

namespace EltaTix
{
	/// <summary>
	/// Scaling hooks in call order: before, during, and over.
	/// </summary>
	public interface IScaleing
	{
		/// <summary>
		/// Called once when scaling starts; returns the state captured before the change.
		/// </summary>
		BasicOperation.PrevScaleInfo OnPrevScalingObject(BaseInstance item, BasicOperation.GizmoOperateDirection dragDirection);
		void OnScalingObject(BaseInstance item, Vector2 prevScale, Vector2 afterScale, BasicOperation.GizmoOperateDirection operateDirection);
		void OnScalingOver(BaseInstance item, BasicOperation.GizmoOperateDirection operateDirection);
	}
}

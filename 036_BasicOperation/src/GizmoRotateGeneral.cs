/*
 * Shared rotation-gizmo helpers: turning an object about a camera axis through its center, and
 * snapping an angle to the configured step. RotateControlledObject can first reset the object to a
 * saved pose, so callers choose between absolute rotation from a press-time pose and accumulating
 * steps from the current pose through RotateControlledObjects. AngleAdsorbent reads the snap
 * settings from BasicOperationPlugin's GlobalParams on every call.
 */
using UnityEngine;


namespace BasicOperation
{
	internal class GizmoRotateGeneral
	{
		#region 常量

		const float NEAR_ANGLE = 5f;
		const float SENSIBILITY = 5f;

		#endregion 常量

		#region Utility
		#region 旋转Obj
		/// <summary>
		/// Passes no saved pose, so each object turns from wherever it is now and repeated calls
		/// add up; a null array does nothing.
		/// </summary>
		public static void RotateControlledObjects(GameObject[] allObjs, float angleInDegrees, GIZMOROTDIR direct)
		{
			if (allObjs == null)
			{
				return;
			}

			foreach (var target in allObjs)
			{
				RotateControlledObject(target, null, angleInDegrees, direct);
			}
		}

		// 前面三个参数都是同一个物体的
		public static void RotateControlledObject(GameObject topParent, GizmoTransfromInfo originLocalEuler, float angleInDegrees, GIZMOROTDIR direct)
		{
			// A null object does nothing; with None, only the reset to the saved pose, if one is
			// given, happens.
			Vector3 rotAxis = Vector3.zero;

			if (topParent != null)
			{
				// The pivot is the object's center from PositionHelper, taken before any reset or
				// rotation.
				Vector3 worldPosition = PositionHelper.GetGObjCenterPosition(topParent);
				if (originLocalEuler != null)	// 首先把物体恢复到原始位置
				{
					// Only local euler angles are restored, not position, so the center
					// re-alignment below is what keeps the object in place.
					topParent.transform.localEulerAngles	= originLocalEuler.localEulerAngles;
				}

				if (direct == GIZMOROTDIR.Forward)
				{
					rotAxis = CameraManager.Instance.MainCam.transform.forward;
					topParent.transform.RotateAround(worldPosition, rotAxis, angleInDegrees);

					//对齐中心
					Vector3 currentCenterPos = PositionHelper.GetGObjCenterPosition(topParent);
					// The center is measured again after the turn and the object is shifted by the
					// difference, so the computed center ends where it started.
					topParent.transform.position += (worldPosition - currentCenterPos);
				}
				else if (direct == GIZMOROTDIR.Right || direct == GIZMOROTDIR.Up)
				{
					if (direct == GIZMOROTDIR.Right)
					{
						rotAxis = CameraManager.Instance.MainCam.transform.right;
					}
					else if (direct == GIZMOROTDIR.Up)
					{
						rotAxis = CameraManager.Instance.MainCam.transform.up;
					}

					Vector3 originForward = topParent.transform.forward;

					// 测试用，测试旋转物体后的forward
					Vector3 newForward = Quaternion.AngleAxis(angleInDegrees, rotAxis) * originForward;
					float testAngle = Vector3.Angle(newForward, CameraManager.Instance.MainCam.transform.forward);

					topParent.transform.RotateAround(worldPosition, rotAxis, angleInDegrees);

					//对齐中心
					Vector3 currentCenterPos = PositionHelper.GetGObjCenterPosition(topParent);
					topParent.transform.position += (worldPosition - currentCenterPos);
				}
			}
		}

		public static float AngleAdsorbent(float angleInDegrees)
		{
			if (BasicOperationPlugin.Instance.GlobalParams.enableAngleAdsorbent == false)
			{
				return angleInDegrees;
			}

			float sensorAngle = BasicOperationPlugin.Instance.GlobalParams.adsorbentAngle;

			if (sensorAngle == 0)	// 避免除以0
			{
				return angleInDegrees;
			}

			// C# % keeps the dividend's sign, so negative angles give a negative remainder, and
			// the test below uses its absolute value.
			float angleRealModular = angleInDegrees % sensorAngle;

			float nearJudgeRange = BasicOperationPlugin.Instance.GlobalParams.angleAdsorbentAmount * 0.5f;
			// Snaps when within half of angleAdsorbentAmount of a multiple on either side.
			// Example: step 15 and amount 4 give a range of 2; 44 has remainder 14 and 15-14=1, so
			// it becomes 45; 40 has remainder 10 and stays; -44 becomes -45.
			if (Mathf.Abs(angleRealModular) <= nearJudgeRange || (sensorAngle - Mathf.Abs(angleRealModular)) <= nearJudgeRange)
			{
				angleInDegrees = Mathf.RoundToInt(angleInDegrees / sensorAngle) * sensorAngle;
			}

			return angleInDegrees;
		}

		#endregion

		private static void ReverseAxisByCam(bool bfacedWithCam, Vector2 screenXMove, Vector2 screenYMove, ref Vector2 xAxis, ref Vector2 yAxis, ref bool isCurrentFacedWithCam)
		{
			//当前方向感知和相机对面，颠倒X或者Y轴
			if (bfacedWithCam != isCurrentFacedWithCam)
			{
				if (screenXMove.magnitude < screenXMove.magnitude)
				{
					yAxis = -yAxis;
				}
			}

			if (bfacedWithCam != isCurrentFacedWithCam)
			{
				if (screenYMove.magnitude > screenXMove.magnitude)
				{
					xAxis = -xAxis;
				}
			}

			isCurrentFacedWithCam = bfacedWithCam;
		}

		#endregion Utility
	}
}

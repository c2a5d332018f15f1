/*
 * Rotates the selected objects by a fixed configured step when a rotate shortcut is pressed. The
 * whole turn happens at mouse down: it records each object's press-time transform, fires the down
 * events and calls TriggerRotate, which rotates in one-degree steps and snaps any euler component
 * that passes a snap point. Drag only forwards handler calls and events, and mouse up reports the
 * press-time and current angles. An AbsorbentInfo component on each object keeps the unsnapped and
 * snapped result of the last press between presses.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BasicOperation
{
	public class ShortcutAxisRotate : RotateGizmoBehaviour
	{
		float	time	= 0f;

		/// <summary>
		/// Press-time transform of each object, filled at mouse down; mouse up looks objects up
		/// here, so it needs a prior down with the same objects.
		/// </summary>
		private Dictionary<GameObject, GizmoTransfromInfo>	_dicOriginalScaleObjInfo	= null;

		public override void OnMouseDownEvent(GizmoInfo info)
		{
			time	= Time.realtimeSinceStartup;

			_dicOriginalScaleObjInfo = new Dictionary<GameObject, GizmoTransfromInfo>(info.allObjs.Length);

			for (int i = 0; i < info.allObjs.Length; i++)
			{
				MouseEventHandler		handler		= info.allObjs[i].GetComponent<MouseEventHandler>();
				if (handler != null)
				{
					handler.OnRotateDownEvent(info);
				}

				_dicOriginalScaleObjInfo[info.allObjs[i]]	= GizmoGeneral.ParseTransfromInfo(info.allObjs[i].transform);
				_onGizmoDown.Invoke(info.allObjs[i], info.allObjs[i].transform.localEulerAngles, info.allObjs[i].transform.localEulerAngles);
			}

			TriggerRotate(info);
		}

		public override void OnMouseDragEvent(GizmoInfo info)
		{
			for (int i = 0; i < info.allObjs.Length; i++)
			{
				MouseEventHandler		handler		= info.allObjs[i].GetComponent<MouseEventHandler>();
				if (handler != null)
				{
					if (!handler.OnRotateDragEvent(info))
					{
						continue;
					}
				}

				// Old and new are the same current angle, since nothing rotates during drag.
				_onGizmoDrag.Invoke(info.allObjs[i], info.allObjs[i].transform.localEulerAngles, info.allObjs[i].transform.localEulerAngles);
			}
		}

		public override void OnMouseUpEvent(GizmoInfo info)
		{
			ShortcutRotateGizmoInfo		rotInfo		= info as ShortcutRotateGizmoInfo;

			for (int i = 0; i < info.allObjs.Length; i++)
			{
				MouseEventHandler		handler		= info.allObjs[i].GetComponent<MouseEventHandler>();
				if (handler != null)
				{
					handler.OnRotateUpEvent(info);
				}

				// The end value is the object's current angle, as left by TriggerRotate.
				_onGizmoUp.Invoke(info.allObjs[i], _dicOriginalScaleObjInfo[info.allObjs[i]].localEulerAngles, info.allObjs[i].transform.localEulerAngles);
			}
		}

		private void TriggerRotate(GizmoInfo info)
		{
			ShortcutRotateGizmoInfo		rotInfo		= info as ShortcutRotateGizmoInfo;

			// addAngle picks the sign, and rotateSlowly picks the small or normal step from
			// ShortcutUtility.Config.
			float rotateDelta		= rotInfo.addAngle ? (rotInfo.rotateSlowly ? ShortcutUtility.Config.rotateShortcutDeltaSlowly : ShortcutUtility.Config.rotateShortcutDelta) : 
																			(rotInfo.rotateSlowly ? -ShortcutUtility.Config.rotateShortcutDeltaSlowly : -ShortcutUtility.Config.rotateShortcutDelta);
			// Right flips the sign again, so the same addAngle turns Right the opposite way from
			// Forward and Up.
			if (rotInfo.rotateDirection == GIZMOROTDIR.Right)
			{
				rotateDelta = -rotateDelta;
			}

			for (int i = 0; i < info.allObjs.Length; i++)
			{
				Vector3 originAngle = _dicOriginalScaleObjInfo[info.allObjs[i]].localEulerAngles;
				Vector3 originAngleForCompare = originAngle;
				// Press-time angles snapped per component, so a snap point the object already sat
				// on at press is not chosen again.
				originAngleForCompare.x = GizmoRotateGeneral.AngleAdsorbent(originAngleForCompare.x);
				originAngleForCompare.y = GizmoRotateGeneral.AngleAdsorbent(originAngleForCompare.y);
				originAngleForCompare.z = GizmoRotateGeneral.AngleAdsorbent(originAngleForCompare.z);

				AdsorbentAxis		xAxis		= new AdsorbentAxis();
				AdsorbentAxis		yAxis		= new AdsorbentAxis();
				AdsorbentAxis		zAxis		= new AdsorbentAxis();

				Transform		transformObj		= info.allObjs[i].transform;

				// AbsorbentInfo stays on the object between presses and is added on first use.
				AbsorbentInfo		absorbentInfo		= info.allObjs[i].GetComponent<AbsorbentInfo>();
				if (absorbentInfo == null)
				{
					absorbentInfo = info.allObjs[i].AddComponent<AbsorbentInfo>();
				}
				else
				{
					// If the last press snapped the object and it still sits exactly at that
					// snapped pose, the unsnapped pose is put back, so this press continues from
					// the unsnapped angle; any other pose is kept as is.
					if (absorbentInfo.originAngle != absorbentInfo.absorbentAngle)
					{
						if (absorbentInfo.absorbentAngle == transformObj.localEulerAngles)
						{
							transformObj.localEulerAngles	= absorbentInfo.originAngle;
						}
					}
				}
				

				if (rotateDelta >= 0)
				{
					float sensibility = 1f;
					// Walks rotateDelta in one-degree steps with a shorter last step. Example: 2.5
					// gives steps of 1, 1 and 0.5; a delta of 0 runs no step.
					for (float factor = 0f; factor < rotateDelta; )
					{
						float delta = 0;
						if (factor + sensibility <= rotateDelta)
						{
							factor += sensibility;
							delta = sensibility;
						}
						else
						{
							delta = rotateDelta - factor;
							factor = rotateDelta;
						}

						// No saved pose is passed, so each step adds to the previous one.
						GizmoRotateGeneral.RotateControlledObjects(new GameObject[]{info.allObjs[i]}, delta, rotInfo.rotateDirection);

						Vector3 currentAngle = transformObj.localEulerAngles;
						float resultX = GizmoRotateGeneral.AngleAdsorbent(currentAngle.x);
						float resultY= GizmoRotateGeneral.AngleAdsorbent(currentAngle.y);
						float resultZ = GizmoRotateGeneral.AngleAdsorbent(currentAngle.z);

						// A component counts when snapping would change it and its snap value
						// differs from the press-time snapped value. Per step, only the first such
						// component in x, y, z order is recorded, and later steps overwrite
						// earlier records for that axis.
						if (!IsEqualAngle(resultX, currentAngle.x) && !IsEqualAngle(resultX, originAngleForCompare.x))
						{
							xAxis.isAdsorbent = true;
							xAxis.value = resultX;
						}
						else if (!IsEqualAngle(resultY, currentAngle.y) && !IsEqualAngle(resultY, originAngleForCompare.y))
						{
							yAxis.isAdsorbent = true;
							yAxis.value = resultY;
						}
						else if (!IsEqualAngle(resultZ, currentAngle.z) && !IsEqualAngle(resultZ, originAngleForCompare.z))
						{
							zAxis.isAdsorbent = true;
							zAxis.value = resultZ;
						}
					}
				}
				else
				{
					float sensibility = -1f;
					// Same stepping mirrored for a negative delta: -2.5 gives -1, -1 and -0.5.
					for (float factor = 0f; factor > rotateDelta; )
					{
						float delta = 0;
						if (factor + sensibility >= rotateDelta)
						{
							factor += sensibility;
							delta = sensibility;
						}
						else
						{
							delta = rotateDelta - factor;
							factor = rotateDelta;
						}

						GizmoRotateGeneral.RotateControlledObjects(new GameObject[]{info.allObjs[i]}, delta, rotInfo.rotateDirection);

						Vector3 currentAngle = transformObj.localEulerAngles;
						float resultX = GizmoRotateGeneral.AngleAdsorbent(currentAngle.x);
						float resultY= GizmoRotateGeneral.AngleAdsorbent(currentAngle.y);
						float resultZ = GizmoRotateGeneral.AngleAdsorbent(currentAngle.z);

						if (!IsEqualAngle(resultX, currentAngle.x) && !IsEqualAngle(resultX, originAngleForCompare.x))
						{
							xAxis.isAdsorbent = true;
							xAxis.value = resultX;
						}
						else if (!IsEqualAngle(resultY, currentAngle.y) && !IsEqualAngle(resultY, originAngleForCompare.y))
						{
							yAxis.isAdsorbent = true;
							yAxis.value = resultY;
						}
						else if (!IsEqualAngle(resultZ, currentAngle.z) && !IsEqualAngle(resultZ, originAngleForCompare.z))
						{
							zAxis.isAdsorbent = true;
							zAxis.value = resultZ;
						}
					}

				}

				Vector3 newAbsorbedAngle;
				// originAngle keeps the unsnapped result for the next press; newAbsorbedAngle
				// starts from it and takes the recorded snap values.
				absorbentInfo.originAngle = newAbsorbedAngle = transformObj.localEulerAngles;

				newAbsorbedAngle.x = xAxis.isAdsorbent ? xAxis.value : newAbsorbedAngle.x;
				newAbsorbedAngle.y = yAxis.isAdsorbent ? yAxis.value : newAbsorbedAngle.y;
				newAbsorbedAngle.z = zAxis.isAdsorbent ? zAxis.value : newAbsorbedAngle.z;

				// The snapped pose is stored as absorbentAngle, so the next press can tell whether
				// the object has moved since.
				transformObj.localEulerAngles = absorbentInfo.absorbentAngle = newAbsorbedAngle;
				// Reports the press-time angles against the final applied angles.
				_onGizmoDrag.Invoke(info.allObjs[i], originAngle, transformObj.localEulerAngles);
			}
		}

		private bool IsEqualAngle(float a, float b)
		{
			// Both values move into the same 360-degree band first, so equal directions written
			// differently compare equal. Example: 350 and -10 both become 710.
			a = ClampAngle(a);
			b = ClampAngle(b);

			return Mathf.Approximately(a, b);
		}

		// angle 返回在[360 - +720)
		private float ClampAngle(float angle)
		{
			while (angle >= 360)
			{
				angle -= 360;
			}

			while (angle < 360)
			{
				angle += 360;
			}

			return angle;
		}

		/// <summary>
		/// Per-axis result of the stepping: whether a snap point was passed, and the snapped value
		/// to apply.
		/// </summary>
		struct AdsorbentAxis
		{
			public bool		isAdsorbent;
			public float	value;
		}
	}
}

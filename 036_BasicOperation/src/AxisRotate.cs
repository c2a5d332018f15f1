/*
 * Turns the selected objects about a camera-aligned axis while the mouse drags a rotate gizmo.
 * Mouse down records each object's press-time transform and euler angles, plus the starting mouse
 * position and its circle angle. Every drag restores the press-time pose and applies the whole
 * rotation from press to now, snapped by the adsorbent setting. Mouse up reports the press and
 * final angles and drops the records. Each phase also calls any MouseEventHandler on the object
 * and invokes the matching gizmo event, and a handler returning false on drag leaves that object
 * out for the frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BasicOperation
{
	public class AxisRotate : RotateGizmoBehaviour
	{
		private Vector2	_xAxis;
		private Vector2	_yAxis;
		/// <summary>
		/// Screen size of the gizmo in pixels, read at mouse down; Right and Up drags scale mouse
		/// travel against it, so moving one full gizmo height or width turns 180 degrees.
		/// </summary>
		private Vector2 _gizmoPixelSize;
		/// <summary>
		/// Mouse position at press; Right and Up drags measure travel from it, so the angle is the
		/// total since the press, not a per-frame delta.
		/// </summary>
		private Vector2 _mousePosOrigin;

		/// <summary>
		/// Local euler angles captured at mouse down and refreshed after each drag rotation, keyed by object; created on down and set to
		/// null on up, so drag and up must follow a down.
		/// </summary>
		private Dictionary<GameObject, Vector3>				_dicRealLocalEuler				= null;
		/// <summary>
		/// Press-time transform of each object; every drag passes it to RotateControlledObject,
		/// which resets the object to it before rotating, and mouse up reports its euler angles as
		/// the start value.
		/// </summary>
		private Dictionary<GameObject, GizmoTransfromInfo>	_dicOriginalScaleObjInfo		= null;
		
		/// <summary>
		/// Clockwise angle of the mouse around the gizmo's screen center at press, the zero point
		/// for Forward drags.
		/// </summary>
		private float	_origianlAngle			= 0f;

		public override void OnMouseDownEvent(GizmoInfo info)
		{
			var rotInfo	= info as RotateGizmoInfo;
			_mousePosOrigin = Input.mousePosition;

			rotInfo.monGizmoScript.GetXYRotAxis(rotInfo.controlObj, CameraManager.Instance.GizmoCam, rotInfo.isCurrentFacedWithCam, ref _xAxis, ref _yAxis);
			_gizmoPixelSize = rotInfo.monGizmoScript.GetGizmoPixelSize();

			// The center is middleCenter minus offset. Example: a mouse straight right of that
			// center gives 90, and straight left gives 270.
			_origianlAngle = CalcCircleAngle(rotInfo.screenBounds.middleCenter - rotInfo.screenBounds.offset, _mousePosOrigin);

			// 一些准备工作
			{
				_dicRealLocalEuler = new Dictionary<GameObject, Vector3>(info.allObjs.Length);
				_dicOriginalScaleObjInfo = new Dictionary<GameObject, GizmoTransfromInfo>(info.allObjs.Length);

				for (int i = 0; i < info.allObjs.Length; i++)
				{
					MouseEventHandler		handler		= info.allObjs[i].GetComponent<MouseEventHandler>();

					if (handler != null)
					{
						handler.OnRotateDownEvent(rotInfo);
					}

					// Keyed by the object itself, so a duplicate in allObjs overwrites its own
					// entry while still getting the handler call and down event twice.
					_dicRealLocalEuler[info.allObjs[i]]			= info.allObjs[i].transform.localEulerAngles;
					_dicOriginalScaleObjInfo[info.allObjs[i]]	= GizmoGeneral.ParseTransfromInfo(info.allObjs[i].transform);
					_onGizmoDown.Invoke(info.allObjs[i], info.allObjs[i].transform.localEulerAngles, info.allObjs[i].transform.localEulerAngles);
				}
			}
		}

		public override void OnMouseDragEvent(GizmoInfo info)
		{
			// Copied before rotating so the "current" value passed to listeners is the angle before
			// this frame's rotation.
			Dictionary<GameObject, Vector3>	dicCurrentEuler = new Dictionary<GameObject, Vector3>(_dicRealLocalEuler);

			RotateGizmoInfo			rotateGizmoInfo	= info as RotateGizmoInfo;
			// Objects whose handler rejects the drag are left out of both the rotation and the
			// drag event this frame; objects without a handler always take part.
			List<GameObject>		effectObjList	= new List<GameObject>();
			for (int i = 0; i < rotateGizmoInfo.allObjs.Length; i++)
			{
				MouseEventHandler	handler		= info.allObjs[i].GetComponent<MouseEventHandler>();

				if (handler != null)
				{
					if (!handler.OnRotateDragEvent(rotateGizmoInfo))
					{
						continue;
					}
				}

				effectObjList.Add(info.allObjs[i]);
			}

			// 开始旋转
			if (rotateGizmoInfo.rotateDirection != GIZMOROTDIR.None)
			{
				Transform		transControl = rotateGizmoInfo.controlObj.transform;
				Vector3			forward = transControl.forward;
				Vector3			backward = transControl.TransformDirection(Vector3.back);

				float			angleDelta = 0f;

				#region 计算要旋转的角度
				Vector2		mousePosCurrent = Input.mousePosition;
				switch (rotateGizmoInfo.rotateDirection)
				{
					case GIZMOROTDIR.Forward:
						float angleDiff = CalcCircleAngle(rotateGizmoInfo.screenBounds.middleCenter - rotateGizmoInfo.screenBounds.offset, mousePosCurrent);
						// Negated difference of circle angles. Example: a press at 30 and a
						// current angle of 50 give -20.
						angleDelta = -(angleDiff - _origianlAngle);
						break;
					case GIZMOROTDIR.Right:
						// Example: on a gizmo 200 pixels tall, a mouse 50 pixels above the press
						// point gives 50/200*180 = 45.
						angleDelta = (mousePosCurrent.y - _mousePosOrigin.y) / _gizmoPixelSize.y * 180;
						break;
					case GIZMOROTDIR.Up:
						// Leftward travel counts as positive here: 50 pixels left on a
						// 200-pixel-wide gizmo gives 45.
						angleDelta = (_mousePosOrigin.x - mousePosCurrent.x) / _gizmoPixelSize.x * 180;
						break;
				}
				#endregion 计算要旋转的角度

				// For each direction, dir is a camera axis perpendicular to the one
				// RotateControlledObject turns around: up for Forward, forward for Right, right
				// for Up.
				Vector3 dir = Vector3.zero;
				switch (rotateGizmoInfo.rotateDirection)
				{
					case GIZMOROTDIR.None:
						break;
					case GIZMOROTDIR.Forward:
						dir = CameraManager.Instance.MainCam.transform.up;
						break;
					case GIZMOROTDIR.Right:
						dir = CameraManager.Instance.MainCam.transform.forward;
						break;
					case GIZMOROTDIR.Up:
						dir = CameraManager.Instance.MainCam.transform.right;
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}


				effectObjList.ForEach(g =>
				{
					var gInfo = _dicOriginalScaleObjInfo[g];
					// Angle between dir and dir carried by the press-time rotation, the start
					// value the snapped target is measured from.
					float angle = Vector3.Angle(dir, gInfo.rotation * dir);
					// Snapping applies to start plus drag amount, so results land on multiples of
					// the snap step in this measure; with snapping off, angleReal - angle is just
					// angleDelta.
					var angleReal = GizmoRotateGeneral.AngleAdsorbent(angle + angleDelta);
					// The saved pose is passed in, so each frame rotates from the press-time pose
					// and frames don't accumulate.
					GizmoRotateGeneral.RotateControlledObject(g, _dicOriginalScaleObjInfo[g], angleReal - angle, rotateGizmoInfo.rotateDirection);
					// Refreshed so the next frame's copy and mouse up see this frame's result.
					_dicRealLocalEuler[g] = g.transform.localEulerAngles;
				});
			}

			for (int i = 0; i < effectObjList.Count; i++)
			{
				// The third argument is the euler angle after this frame's rotation.
				_onGizmoDrag.Invoke(effectObjList[i], dicCurrentEuler[effectObjList[i]], _dicRealLocalEuler[effectObjList[i]]);
			}
		}

		public override void OnMouseUpEvent(GizmoInfo info)
		{
			// Walks all objects again, not only those accepted in the last drag; an object that
			// never rotated reports its press-time angle as the final one.
			for (int i = 0; i < info.allObjs.Length; i++)
			{
				MouseEventHandler		handler		= info.allObjs[i].GetComponent<MouseEventHandler>();

				if (handler != null)
				{
					handler.OnRotateUpEvent(info as RotateGizmoInfo);
				}

				// Reports the press-time angle and the latest rotated angle; every object must have been
				// recorded at mouse down or the lookup throws.
				_onGizmoUp.Invoke(info.allObjs[i], _dicOriginalScaleObjInfo[info.allObjs[i]].localEulerAngles, _dicRealLocalEuler[info.allObjs[i]]);
			}

			_dicRealLocalEuler = null;
			_dicOriginalScaleObjInfo = null;
		}

		// 顺时针方向角度
		private static float CalcCircleAngle(Vector2 screenMiddlePos, Vector2 mousePos)
		{
			float angle = Vector2.Angle(Vector2.up, mousePos - screenMiddlePos);

			// Vector2.Angle gives only 0 to 180, so points left of center are mirrored into 180 to
			// 360, making a full clockwise circle starting straight up.
			if (mousePos.x < screenMiddlePos.x)
			{
				angle = 360 - angle;
			}

			return angle;
		}

	}
}

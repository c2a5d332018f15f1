/*
 * Declares the ways a table can be filled and the handle directions a gizmo can be operated from;
 * FillingType carries the DataStruct attribute.
 */
using PriviZo.Form;
using PriviZo.Form.Drag;
using UnityEngine;

namespace PriviZo.Form{
[PriviZo.DataProvider.DataConvert.DataStructAttribute]
	public enum FillingType
	{
		None,
		Color,
		Gradient,
		Texture
	}


public enum GizmoOperateDirection
	{
		UpperLeft	= 0,
		UpperCenter,
		UpperRight,
		LowerCenter,
		LowerLeft,
		MiddleLeft,
		LowerRight,
		MiddleRight,
		MiddleForward,
		MiddleBackward,
		None
	}
}

/*
 * Serializable value type holding four edge insets (left, right, top, bottom), set together by the
 * constructor.
 */
using System;
using UnityEngine;

namespace PaintIn3D.EasyLayout
{
	[Serializable]
	public struct Padding
	{
		[SerializeField]public float Left;

		[SerializeField]public float Right;

		[SerializeField]public float Top;

		[SerializeField]public float Bottom;

		public Padding(float left, float right, float top, float bottom)
		{
			Left   = left;
			Right  = right;
			Top    = top;
			Bottom = bottom;
		}

		/// <summary>
		/// Lists the values in the same left, right, top, bottom order as the constructor's
		/// parameters.
		/// </summary>
		public override string ToString()
		{
			return string.Format("Padding(left: {0}, right: {1}, top: {2}, bottom: {3})", Left, Right, Top, Bottom);
		}
	}
}

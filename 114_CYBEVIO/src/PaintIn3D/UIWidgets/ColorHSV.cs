using System;

namespace PaintIn3D.UIWidgets
{
	/// <summary>
	/// A colour as hue, saturation, value and alpha, as the colour picker blocks take it.
	/// </summary>
	[Serializable]
	public struct ColorHSV
	{
		public float H;
		public float S;
		public float V;
		public float A;
	}
}

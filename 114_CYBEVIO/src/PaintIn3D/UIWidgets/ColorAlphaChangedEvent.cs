using System;
using UnityEngine;
using UnityEngine.Events;

namespace PaintIn3D.UIWidgets
{
	/// <summary>
	/// Raised by a colour picker block when the user changes its colour (float).
	/// </summary>
	[Serializable]
	public class ColorAlphaChangedEvent : UnityEvent<float>
	{
	}
}

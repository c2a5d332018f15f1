using System;
using UnityEngine;
using UnityEngine.Events;

namespace PaintIn3D.UIWidgets
{
	/// <summary>
	/// Raised by a colour picker block when the user changes its colour (Color32).
	/// </summary>
	[Serializable]
	public class ColorRGBChangedEvent : UnityEvent<Color32>
	{
	}
}

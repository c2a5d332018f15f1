using UnityEngine;
using System;

namespace PaintIn3D.EasyLayout
{
	/// <summary>Defines how the element should be anchored to the parent container.</summary>
	[Flags]
	public enum Anchors
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}

	/// <summary>Defines the alignment of the layout inside the parent container.</summary>
	[Flags]
	public enum HorizontalAligns
	{
		Left, Center, Right
	}

	/// <summary>Defines the alignment of the layout inside the parent container.</summary>
	[Flags]
	public enum InnerAligns
	{
		Top, Middle, Bottom
	}

	/// <summary>Defines the method that is used to layout the children.\n
	/// Compact - children are layed out directly, i.e. as native Unity layout.
	/// Grid - children are layed out in a grid with column count and row count. The container size determines the # of children with the default cell size.</summary>
	[Flags]
	public enum LayoutTypes
	{
		/// <summary>
		/// Compact is 0 and Grid is 1, so the two are plain alternatives, not combinable flags.
		/// </summary>
		Compact, Grid
	}

	/// <summary>Defines the constraints of the grid.</summary>
	public enum GridConstraints
	{
		Flexible,
		FixedColumnCount,
		FixedRowCount
	}

	/// <summary>Defines the horizontal/vertical stacking of the layout children.</summary>
	[Flags]
	public enum Stackings
	{
		Horizontal, Vertical
	}

	/// <summary>Defines how the children should be set up regarding height/width.</summary>
	[Flags]
	public enum ChildrenSize
	{
		/// <summary>
		/// FitContainer is 3, equal to SetPreferred | SetMaxFromPreferred, so a bitwise test for
		/// either flag also matches it.
		/// </summary>
		DoNothing = 0,
		SetPreferred = 1,
		SetMaxFromPreferred = 2,
		FitContainer = 3
	}
}

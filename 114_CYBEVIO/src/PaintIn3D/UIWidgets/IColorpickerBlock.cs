using UnityEngine;
using UnityEngine.UI;

namespace PaintIn3D.UIWidgets
{
	/// <summary>
	/// An interface for color picker block in the V Color Picker
	/// </summary>
	public interface IColorpickerBlock
	{
		/// <summary>
		/// Defines the input mode for the block.
		/// 0 = RGB mode
		/// 1 = HSV mode
		/// -1 = Undefined
		/// </summary>
		ColorPickerInputMode InputMode { get; set; }

		/// <summary>
		/// Defines the palette mode for the block. 
		/// 0 = Red or Hue
		/// 1 = Green or Saturation
		/// 2 = Blue or Value
		/// -1 = Undefined
		/// </summary>
		ColorPickerPaletteMode PaletteMode { get; set; }

		/// <summary>
		/// Event that is raised on color change in the block by user.
		/// </summary>
		ColorRGBChangedEvent OnChangeRGB { get; }

		/// <summary>
		/// Event that is raised on color change in the block by user.
		/// </summary>
		ColorHSVChangedEvent OnChangeHSV { get; }

		/// <summary>
		/// Event that is raised on color change in the block by user.
		/// </summary>
		ColorAlphaChangedEvent OnChangeAlpha { get; }
		
		/// <summary>
		/// Initializes the OnChange callbacks and the score text and slider separates event holder (if separateSlider is true)
		/// </summary>
		void Start();
		
		/// <summary>
		/// Sets the color of the block.
		/// </summary>
		void SetColor(Color32 color);

		/// <summary>
		/// Sets the color asHSV of the block.
		/// </summary>
		void SetColor(ColorHSV color);
	}

	/// <summary>
	/// Defines the input mode for a color picker block.
	/// </summary>
	public enum ColorPickerInputMode
	{
		/// <summary>
		/// None is -1 and means no input mode is set.
		/// </summary>
		None = -1,
		
		/// <summary>
		/// RGB input mode
		/// </summary>
		RGB = 0,
		
		/// <summary>
		/// HSV input mode
		/// </summary>
		HSV = 1
	}

	/// <summary>
	/// Defines the paletteMode of the MapColorPicker. Values will be different if the current PaintManager inputMode is changed.
	/// </summary>
	public enum ColorPickerPaletteMode
	{
		/// <summary>
		/// None palette mode
		/// </summary>
		None = -1,

		/// <summary>
		/// Red palette mode in RGB mode
		/// </summary>
		Red = 0,

		/// <summary>
		/// Green palette mode in RGB mode
		/// </summary>
		Green = 1,

		/// <summary>
		/// Blue palette mode in RGB mode
		/// </summary>
		Blue = 2,

		/// <summary>
		/// Hue palette mode in HSV mode
		/// </summary>
		Hue = 3,

		/// <summary>
		/// Saturation palette mode in HSV mode
		/// </summary>
		Saturation = 4,

		/// <summary>
		/// Value palette mode in HSV mode
		/// </summary>
		Value = 5
	}
}

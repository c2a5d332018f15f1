namespace PaintIn3D.UIWidgets
{
	/// <summary>
	/// Validates the input in the different events and rejects it depending on the chosen behavior.
	/// OnEndInput = Validate on exit. When user finished writing and exits input field is validated. Can change the input field faster.
	/// OnKeyDown = Validate on typing. When user enters every character a validation is called.
	/// </summary>
	public enum SpinnerValidation
	{
		/// <summary>
		/// OnKeyDown is 0, so it is the default for an unset field.
		/// </summary>
		OnKeyDown,
		OnEndInput
	}
}

/// <summary>
/// The side of the work area a dragged window was docked to.
/// </summary>
public enum EdgeState
{
	Unknown,
	Left,
	Right,
}

/// <summary>
/// The window edge or corner under the mouse, which way a drag resizes.
/// </summary>
public enum MouseDir
{
	None,
	LHorizontal,
	RHorizontal,
	TVertical,
	BVertical,
	TLDecline135,
	BRDecline135,
	BLDecline45,
	TRDecline45,
}

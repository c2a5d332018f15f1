/*
 * Enums naming the kinds of mouse event and the mouse buttons, with -1 meaning no button.
 */
namespace PriviZo.MediaComponent {
	public enum EMouseEvent {
		None = 0,
		Click = 1,
		Moving = 2,
		Draging = 3,
		Scrolling = 4,
		DoubleClick = 5,
		Down = 6,
		Up = 7,
		Enter = 8,
		Hover = 9,
		Exit = 10,
	}

	public enum EMouseKey {
		None = -1,
		Left = 0,
		Right = 1,
		Middle = 2,
	}
}

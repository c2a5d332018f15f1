/*
 * Two ways an audio item can start playing: on a click or automatically.
 */
namespace PriviZo.MediaComponent {
	public enum AudioStartType {
		click = 0,
		auto = 1,
	}
}

/*
 * Read-write settings for an audio item: its title, playback flags, start mode, volume, a control
 * timer, and its local position, rotation and scale.
 */
using UnityEngine;

namespace PriviZo.MediaComponent {
	public interface IItemAudioData {
		string FileTitle { get; set; }
		bool IsCrossPPTPlay { get; set; }
		bool IsHideWhenPlay { get; set; }
		bool IsLoop { get; set; }
		AudioStartType StartType { get; set; }
		float Volume { get; set; }
		float ControlTimer { get; set; }
		Vector3 LocalPosition { get; set; }
		Vector3 LocalRotation { get; set; }
		Vector3 LocalScale { get; set; }
	}
}

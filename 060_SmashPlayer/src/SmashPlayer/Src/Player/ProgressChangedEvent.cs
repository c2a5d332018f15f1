/*
 * Concrete UnityEvent subclass whose listeners receive one float value.
 */
using UnityEngine;
using UnityEngine.Events;

namespace SmashPlayer.Src.Player {
	public class ProgressChangedEvent : UnityEvent<float>{
	}
}

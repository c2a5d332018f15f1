/*
 * Static UnityEvents raised by the crop code: one passes an item id for snapshots, the other
 * passes an item id and a flag for alerts.
 */
using UnityEngine;
using UnityEngine.Events;
namespace PriviZo.ItemCut
{
	public class ImageCutModuleEvent {

		public static OnSnapShoterUnityEvent OnSnapShotEvent = new OnSnapShoterUnityEvent();
		public static OnShowAlertBoxUnityEvent OnShowAlertEvent = new OnShowAlertBoxUnityEvent();

		public class OnSnapShoterUnityEvent : UnityEvent<string>
		{

		}

		public class OnShowAlertBoxUnityEvent : UnityEvent<string, bool>
		{

		}
	}
}

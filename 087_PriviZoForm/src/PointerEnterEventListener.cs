/*
 * Forwards pointer-enter events from the EventSystem to a serialized UnityEvent, so other code can
 * subscribe through AddListener and RemoveListener. Get fetches the listener on a GameObject, or
 * adds one.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace PriviZo.Form
{
	internal class PointerEnterEventListener : UIBehaviour,  IPointerEnterHandler
	{
		[Serializable]
		public class PointerEnterEvent : UnityEvent<PointerEventData>
		{
		}

		[FormerlySerializedAs("onPointerEnter")]
		[SerializeField]
		private PointerEnterEvent _onPointerEnter = new PointerEnterEvent();

		/// <summary>
		/// Replacing the event through the setter discards the listeners added to the old one.
		/// </summary>
		public PointerEnterEvent onPointerEnter { get { return this._onPointerEnter; } set { this._onPointerEnter = value; } }

		public void OnPointerEnter(PointerEventData eventData)
		{
			this._onPointerEnter.Invoke(eventData);
		}

		public void AddListener(UnityAction<PointerEventData> action)
		{
			_onPointerEnter.AddListener(action);
		}

		public void RemoveListener(UnityAction<PointerEventData> action)
		{
			_onPointerEnter.RemoveListener(action);
		}

		public static PointerEnterEventListener Get(GameObject go)
		{
			var listener = go.GetComponent<PointerEnterEventListener>();
			// Repeated Get calls on one GameObject return the same component and event.
			if (listener == null) listener = go.AddComponent<PointerEnterEventListener>();
			return listener;
		}
	}
}

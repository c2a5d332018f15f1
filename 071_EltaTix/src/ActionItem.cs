/*
 * A Toggle that raises its own pointer-down event and then marks itself pressed. It carries an
 * index and an ActionData payload, and Dispose destroys its whole GameObject at once.
 */
using System;
using PriviZo.ActionComponent;
using PriviZo.FlyingText3D;
using SylaTec;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
	public class ActionItem:Toggle ,IDisposable
	{
		public UnityEvent OnPointDown;
		public int Index {
			get;
			private set;
		}

		public ActionData Data
		{
			get;
			set;
		}

		public bool isPressed = false;

		public override void OnPointerDown(PointerEventData eventData)
		{
			base.OnPointerDown(eventData);
			OnPointDown?.Invoke();
			isPressed = true;
		}

		public void SetIndex(int index) {
			Index = index;
			// Index 0 shows as "1". The same text goes to the child Text label and to the
			// GameObject name.
			gameObject.name = (base.GetComponentInChildren<Text> ().text = (index + 1).ToString ());
		}

		public void Dispose ()
		{
			GameObject.DestroyImmediate (gameObject);
		}
	}
}

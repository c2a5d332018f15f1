/*
 * One cell of a TextNumberContainer: it reports pointer enter, pointer exit and button clicks with
 * its index, and shows its Check child while selected.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
	internal class TextNumberItem : MonoBehaviour
	{
		public Action<int> onMouseEnter;
		public Action<int> onMouseExit;
		public Action<int> onMouseClick;

		[NonSerialized] public int index;

		private Transform _checkTran;

		/// <summary>
		/// Requires a Button on this object and a child named Check.
		/// </summary>
		private void Awake()
		{
			Button btn = gameObject.GetComponent<Button>();
			btn.onClick.AddListener(OnBtnClick);

			_checkTran = transform.Find("Check");
			
			PointerEnterEventListener.Get(gameObject).AddListener(OnMouseEnter);
			PointerExitEventListener.Get(gameObject).AddListener(OnMouseExit);
		}
		
		public void Select(bool select)
		{
			// SetActive is skipped when the state already matches.
			if (_checkTran.gameObject.activeSelf == select) 
					return;
			_checkTran.gameObject.SetActive(select);
		}

		private void OnMouseEnter(PointerEventData eventData)
		{
			onMouseEnter?.Invoke(index);
		}

		private void OnMouseExit(PointerEventData eventData)
		{
			onMouseExit?.Invoke(index);
		}

		private void OnBtnClick()
		{
			onMouseClick?.Invoke(index);
		}
	}
}

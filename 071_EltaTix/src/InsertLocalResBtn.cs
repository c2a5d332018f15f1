/*
 * Drives a UI button's look from pointer events by switching which of three child objects is
 * active and recoloring a child Text. Start must run first, because it finds the children by name
 * and parses the three colors that every handler uses. Pointer enter shows the hover object. Down,
 * click, OnSelect, SeletImage and NormalImage show the pressed object. Pointer exit returns to the
 * normal object while isSelect is true.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace EltaTix
{
	public class InsertLocalResBtn: MonoBehaviour,IPointerDownHandler,IPointerEnterHandler,IPointerExitHandler,IPointerClickHandler
	{
		void Start () {

			// If a named child is missing, transform.Find returns null and the following
			// GetComponent or gameObject access throws here.
			localResInsert = transform.Find ("LocalResInsert").GetComponent<Image> ();
			localResInsertHov = transform.Find ("LocalResInsert").gameObject;

			localResInsertNor = transform.Find ("LocalResInsertHov").gameObject;
			localResInsertPress = transform.Find ("LocalResInsertPress").gameObject;

			button = localResInsertNor.GetComponent<Button> ();



			// The starting state has only localResInsertNor visible, so the button opens in its
			// normal look.
			localResInsertNor.SetActive (true);
			localResInsertHov.SetActive (false);
			localResInsertPress.SetActive (false);

			text = transform.Find ("Text").GetComponent<Text> ();

			// The colors are parsed once here, so the handlers only assign cached values.
			ColorUtility.TryParseHtmlString ("#7ecef4", out norColor);
			ColorUtility.TryParseHtmlString ("#ffdc73", out hovColor);
			ColorUtility.TryParseHtmlString ("#f8bb43", out preColor);


		}
		/// <summary>
		/// Raises the pointer enter event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public void OnPointerEnter(PointerEventData eventData
		)
		{
			
			localResInsertNor.SetActive (false);
			localResInsertHov.SetActive (true);
			localResInsertPress.SetActive (false);

			text.color = hovColor;

		}
		/// <summary>
		/// Raises the pointer exit event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public void OnPointerExit(PointerEventData eventData
		)
		{
			// The normal object and text color are restored only while isSelect is true. It starts
			// true, and NormalImage sets it to true.
			if (isSelect) {

				localResInsertNor.SetActive (true);
				localResInsertHov.SetActive (false);
				localResInsertPress.SetActive (false);

				text.color = norColor;
			}
	
		}
		/// <summary>
		/// Raises the pointer click event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public void OnPointerClick(PointerEventData eventData
		)
		{
			
			// Click repeats the pressed state set by OnPointerDown. With no pointer-up handler,
			// the button stays pressed until the pointer exits.
			localResInsertNor.SetActive (false);
			localResInsertHov.SetActive (false);
			localResInsertPress.SetActive (true);

			text.color = preColor;

		}
		/// <summary>
		/// Raises the pointer down event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public void OnPointerDown(PointerEventData eventData
		)
		{

	
		
			localResInsertNor.SetActive (false);
			localResInsertHov.SetActive (false);
			localResInsertPress.SetActive (true);

			text.color = preColor;
		   	

		}
		/// <summary>
		/// Raises the select event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public void OnSelect(	BaseEventData eventData)
		{

			localResInsertNor.SetActive (false);
			localResInsertHov.SetActive (false);
			localResInsertPress.SetActive (true);

			text.color = preColor;

		}
		public void SeletImage(){
			
			localResInsertNor.SetActive (false);
			localResInsertHov.SetActive (false);
			localResInsertPress.SetActive (true);

			text.color = preColor;
		}
		/// <summary>
		/// Shows the pressed object like SeletImage does, and also sets isSelect, which
		/// OnPointerExit checks.
		/// </summary>
		public void NormalImage(){
			localResInsertNor.SetActive (false);
			localResInsertHov.SetActive (false);
			localResInsertPress.SetActive (true);
			isSelect = true;
			text.color = preColor;
		}
		private Image localResInsert;
		private GameObject localResInsertNor;
		private GameObject localResInsertHov;
		private GameObject localResInsertPress;
		private Button button;
		private Text text;
		private Color norColor,hovColor,preColor;
		/// <summary>
		/// The gate read by OnPointerExit; it defaults to true.
		/// </summary>
		private bool isSelect = true;
	}

}

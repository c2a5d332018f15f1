using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace EltaTix
{
	public class PageAniButtonsImageChangeColor: MonoBehaviour,IPointerEnterHandler,IPointerExitHandler,
	IPointerDownHandler,IPointerUpHandler,IPointerClickHandler
	{
		private bool  isDown   = false;
		private Color pressColor;
		private Color norColor;
		private Color curColor;
		private Image image;

		void Start () {
			
			ColorUtility.TryParseHtmlString ("#F8BB43FF", out pressColor);
			ColorUtility.TryParseHtmlString ("#FFFFFFFF", out norColor);

			image =  transform.Find("LeftImage").GetComponent<Image>();
		}
		/// <summary>
		/// Raises the pointer enter event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		//鼠标移进.
		public void OnPointerEnter(PointerEventData eventData)
		{
			// The button check applies to every handler in this class, so other buttons change
			// nothing.
			if (eventData.button == PointerEventData.InputButton.Left) {
				// Remember the tint from before the hover, so that leaving can put it back.
				curColor = image.color;
				image.color = norColor;
		
			}
		}

		/// <summary>
		/// Raises the pointer exit event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		//鼠标移出
		public void OnPointerExit(PointerEventData eventData
		)
		{
			if (eventData.button == PointerEventData.InputButton.Left) {
				// If the left button went down here and has not left since, leaving shows the
				// pressed tint. Otherwise the tint remembered on enter comes back.
				if (isDown) {
					image.color = pressColor;
				} else {
					image.color = curColor;
				}

				// Leaving always clears the held flag, so the pressed tint is shown at most once
				// per press.
				isDown = false;
			} 
		}
		/// <summary>
		/// Raises the pointer down event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		//按下
		public void OnPointerDown(PointerEventData eventData
		)
		{
			if (eventData.button == PointerEventData.InputButton.Left) {
				image.color = norColor;

				// Pressing makes the pressed tint the value to restore later, so a plain exit
				// after a press also shows it.
				curColor = pressColor;
				isDown = true;
			}

		}
		/// <summary>
		/// Raises the pointer up event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		//鼠标抬起
		public void OnPointerUp(PointerEventData eventData
		)
		{
			if (eventData.button == PointerEventData.InputButton.Left) {
				image.color = norColor;
	
			}
		}
		/// <summary>
		/// Raises the pointer click event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public void OnPointerClick(PointerEventData eventData
		)
		{
			if (eventData.button == PointerEventData.InputButton.Left) {
				image.color = norColor;
			}

		}

	}

}

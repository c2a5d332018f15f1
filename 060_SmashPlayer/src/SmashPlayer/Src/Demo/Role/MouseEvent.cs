/*
 * Turns a pointer click into a move for the assigned role. The click's screen position is mapped
 * into the local space of the role's parent rect, and the role moves there. Pointer down and up
 * are received but do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace SmashPlayer.Src.Demo.Role{
	public class MouseEvent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler {

		public Role role;
		
		#region IPointerClickHandler 实现

		public void OnPointerClick(PointerEventData eventData){
			Vector2 localPoint = Vector2.zero;
			RectTransform clickRect = role.transform.parent.GetComponent<RectTransform>();

			// A null camera is the form used for Screen Space Overlay canvases. The move is
			// skipped when the point cannot be mapped onto the parent rect's plane.
			if(RectTransformUtility.ScreenPointToLocalPointInRectangle(clickRect, eventData.position,  null, out localPoint)){
				role.MoveTo(localPoint);
			}
		}

		#endregion
	
		#region IPointerDownHandler 实现

		public void OnPointerDown(PointerEventData eventData){
		}
	
		#endregion
	
		#region IPointerUpHandler 实现
	
		public void OnPointerUp( PointerEventData eventData ){
		}
		#endregion
	}
}

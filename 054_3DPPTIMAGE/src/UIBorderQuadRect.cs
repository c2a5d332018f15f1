/*
 * Sizes this RectTransform to the UIBorderQuad's rect grown by its wrapper-scaled borders, once in
 * Awake and on each OnBorderWrapper event while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace _3DPPT_IMAGE
{
	/*quad对象是UIImage对象的子类
	 * 当Quad对象改变时 需要及时更新UIImage的外围的Rect，使之形成quad外边框
	 * */
	public class UIBorderQuadRect : MonoBehaviour
	{
		public UIBorderQuad border;

		RectTransform m_RectTrans;
		public RectTransform cachedRectTransform
		{
			get
			{
				if (m_RectTrans == null) m_RectTrans = GetComponent<RectTransform>();
				return m_RectTrans;
			}
		}

		void Awake() {
			OnBorderWrapper (border.Borders, border.cachedRectTransform.rect, border.borderWrapper);
		}

		void OnEnable() {
			border.OnBorderWrapper += OnBorderWrapper;
		}

		void OnDisable() {
			border.OnBorderWrapper -= OnBorderWrapper;
		}

		void OnBorderWrapper(Vector4 quadBorder, Rect rect, float wrapper) {
			quadBorder *= wrapper;
			// Example: borders (10,5,20,15) with wrapper 2 become (20,10,40,30); on a 100x50 rect
			// the left inset is -20 with width 160, and the bottom inset is -10 with height 90.
			cachedRectTransform.SetInsetAndSizeFromParentEdge (RectTransform.Edge.Left, -quadBorder.x, rect.width + quadBorder.x + quadBorder.z);
			cachedRectTransform.SetInsetAndSizeFromParentEdge (RectTransform.Edge.Bottom, -quadBorder.y, rect.height + quadBorder.y + quadBorder.w);
			SendMessageUpwards ("ResizeBoxCollider", SendMessageOptions.DontRequireReceiver);
		}
	}
}

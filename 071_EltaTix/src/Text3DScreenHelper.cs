/*
 * Measures items on screen and turns screen sizes back into page units, using
 * CameraManager.MainCamera. An item or character size becomes the screen bounding box of a
 * rectangle centred on the item root. A screen size is divided by the pixels per world unit at the
 * item's depth and then by the page's scale.
 */
using UnityEngine;
using SylaTec;
using GalroRo;
using PriviZo.PPTPage;
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.FlyingText3D;
using Tools = SylaTec.Tools;

namespace EltaTix
{
	internal class Text3DScreenHelper
	{
		public static Vector2 GetOnScreenSzie ( BaseInstance item) {
			if (item!=null) {
				// The BoxCollider size is used as the local extent. With no collider or no item,
				// the result is zero.
				BoxCollider b = item.Root.GetComponent<BoxCollider> ();
				if (b != null) {
					return CalcScrrenSize (item.Root.transform,(Vector2)b.size);
				}
			}
			return Vector2.zero;
		}

		public static Vector2 GetCharOnScreenSzie(ItemText itemText, int charIndex)
		{
			if (itemText != null)
			{
				TextObjectInfo textInfo = itemText.Root.GetComponent<TextObjectInfo>();
				if (textInfo != null)
				{
					// charIndex counts words across lines. With lines of 3 and 4 words, index 5
					// skips the first line (5 − 3 = 2) and takes the second line's third word.
					// Indices past the end fall back to the last word.
					if (charIndex < 0) {
						charIndex = 0;
					}
					WordInfo word = null;
					for (int i = 0; i < textInfo.lineInfos.Count;i++) {
						if (textInfo.lineInfos[i].wordInfos.Count > charIndex) {
							word = textInfo.lineInfos[i].wordInfos[charIndex];
							break;
						} else {
							charIndex -= textInfo.lineInfos[i].wordInfos.Count;
						}
					}
					if (word==null && textInfo.lineInfos.Count>0) {
						LineInfo lastLine = textInfo.lineInfos[textInfo.lineInfos.Count - 1];
						if (lastLine.wordInfos.Count>0) {
							word = lastLine.wordInfos[lastLine.wordInfos.Count-1];
						}
					}
					if (word != null) {
						
						return CalcScrrenSize (itemText.Root.transform, new Vector2 (word.width, word.height));
					}
				}
			}
			return Vector2.zero;
		}
		/// <summary>
		/// 转换屏幕下大小到实际大小,只支持width,height为统一个单位
		/// </summary>
		/// <returns>The screen size to word.</returns>
		public static float ConvertScreenSizeToWord(PageInstance page, BaseInstance item,float size) {
			Vector3 pos = Vector3.zero;
			// Depth is the distance to where the view line meets the camera-facing plane through
			// the item. With no intersection, size is returned unchanged.
			if (page!=null && item !=null && MathfHelper.CalPlaneLineIntersectPoint (CameraManager.MainCamera.transform.forward, item.Root.transform.position, CameraManager.MainCamera.transform.forward, CameraManager.MainCamera.transform.position, out pos)) {
				float dis = Vector3.Distance (pos, CameraManager.MainCamera.transform.position);
				Vector3[] corners = Tools.GetCorners (CameraManager.MainCamera.transform, CameraManager.MainCamera.fieldOfView, CameraManager.MainCamera.aspect, dis);
				float wordWidth = Vector3.Distance (corners [0], corners [1]);
				// If corners 0 and 1 are 4 units apart on a 1920 px screen, that is 480 px per
				// unit, so 960 px becomes 2 units.
				size=size/((float)(Screen.width) / wordWidth);
				Vector3 scale = page.Root.transform.lossyScale;
				size = size / scale.x;
			}
			return size;
		}

		static Vector2 CalcScrrenSize(Transform rootTran , Vector2 wordSize)
		{
			Vector3[] pos = new Vector3[4];
			pos [0] = rootTran.TransformPoint(new Vector3 (-wordSize.x * 0.5f, - wordSize.y * 0.5f, 0f));
			pos [1] = rootTran.TransformPoint(new Vector3 (-wordSize.x* 0.5f, wordSize.y* 0.5f, 0f));
			pos [2] = rootTran.TransformPoint(new Vector3 (wordSize.x* 0.5f, wordSize.y* 0.5f, 0f));
			pos [3] = rootTran.TransformPoint(new Vector3 (wordSize.x* 0.5f, - wordSize.y* 0.5f, 0f));
			for (int i = 0; i < pos.Length; i++) {
				pos [i] = CameraManager.MainCamera.WorldToScreenPoint (pos [i]);
			}
			float x1 = float.MaxValue;
			float x2 = float.MinValue;
			float y1 = float.MaxValue;
			float y2 = float.MinValue;
			// Axis-aligned box around the four projected corners, so a rotated item gives its
			// enclosing rectangle.
			for (int i = 0; i < pos.Length; i++) {
				if (pos [i].x < x1) {
					x1 = pos [i].x;
				}
				if (pos [i].x > x2) {
					x2 = pos [i].x;
				}
				if (pos [i].y < y1) {
					y1 = pos [i].y;
				}
				if (pos [i].y > y2) {
					y2 = pos [i].y;
				}
			}
			return new Vector2 (x2 - x1,y2-y1);
		}
			
	}
}

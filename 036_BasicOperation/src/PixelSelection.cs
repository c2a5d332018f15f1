/*
 * Decides whether a click or small box on screen lands on a visible pixel of a UI RawImage, or of
 * the Images under a GameObject. IsRawImageSelected widens the click into a square.
 * GetMinimizePointsInBox clips that square to the object's screen rectangle from BoundsManager and
 * lays a grid of sample points over it. IsImageSelectedWithKeyPoint then reads the texture alpha
 * under each point until one reaches MIN_SELECTED_ALPHA. Each screen point is mapped through the
 * image's RectTransform to 0–1 texture coordinates, and reading pixels needs a readable texture.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BasicOperation
{
    /**
     *功能:选择像素功能类
     *1)检测选择、并获取选择点
     */
    public static class PixelSelection
    {
	/// <summary>
	/// Spacing in pixels between sample points inside the clipped box.
	/// </summary>
	static int THRESHOLD = 2;

        //选中检测点半径
        private static float DETECTRADIUS = 4;

        /// <summary>
        /// A bilinear alpha at or above this counts as a hit, so pixels with alpha below 0.1 let
        /// clicks pass through.
        /// </summary>
        private static float MIN_SELECTED_ALPHA = 0.1f;

        //检测所选物体是否在选择框之类
        public static bool IsRawImageSelected(GameObject imgGo, Vector2 screenPoint, Camera targetCamera)
        {
            bool isSelected = true;

            // With DETECTRADIUS 4, a click at (100,50) is tested over the square (96,46) to
            // (104,54).
            var boxStart = screenPoint - Vector2.one * DETECTRADIUS;
            var boxEnd = screenPoint + Vector2.one * DETECTRADIUS;
            isSelected = IsImageItemSelectedInBox(imgGo, boxStart, boxEnd, targetCamera);

            return isSelected;
        }

	public static bool IsImageItemSelectedInBox(GameObject imgGo, Vector2 boxStart, Vector2 boxEnd, Camera targetCam)
	{
		List<Vector2> pointList = GetMinimizePointsInBox(imgGo, boxStart, boxEnd, THRESHOLD);
		bool isSelected = IsImageSelectedWithKeyPoint(imgGo, pointList, targetCam);
		return isSelected;
	}



        public static bool IsImageSelectedWithKeyPoint(GameObject targetGo, List<Vector2> pointList, Camera targetCam)
        {
            // A RawImage on the target is checked alone, and only when there is none are all
            // Images in the target and its children checked. A RawImage with no texture counts as
            // selected, and so does an Image with no override sprite given any point. No target,
            // or no image hit, gives false.
            if (targetGo != null)
            {
                RawImage rawImage = targetGo.GetComponent<RawImage>();
                if (rawImage != null)
                {
                    if (rawImage.texture != null)
                    {
                        // A texture that is not a Texture2D gives null here, and is then never
                        // selected.
                        Texture2D tex = (rawImage.texture as Texture2D);
                        if (tex == null)
                        {
                            return false;
                        }
                        for (int j = 0; j < pointList.Count; ++j)
                        {
                            if (IsPixelNotTransparent(rawImage, tex, pointList[j], targetCam))
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    UnityEngine.UI.Image[] imgArry = targetGo.GetComponentsInChildren<UnityEngine.UI.Image>();
                    if (imgArry != null)
                    {
                        for (int i = 0; i < imgArry.Length; ++i)
                        {
                            for (int j = 0; j < pointList.Count; ++j)
                            {

                                // An exception while sampling one Image is logged and skips that
                                // Image's remaining points; the next Image is still tried.
                                try
                                {
                                    if (IsPixelNotTransparent(imgArry[i], pointList[j], targetCam))
                                    {
                                        return true;

                                    }
                                }
                                catch (Exception e)
                                {
                                    LogHelper.LogError(e, "");
                                    break;
                                }

                            }
                        }
                    }

                }
            }

            return false;
        }

        //异形图片选择,请检查RawImage属性 Read/write挡板
        private static bool IsPixelSelected(RectTransform targetRectTrans, Texture2D texture, Vector2 screenPoint, Camera targetCam)
        {

            // Same mapping as the RawImage overload of IsPixelNotTransparent, but without uvRect
            // and with a guard against a zero-width or zero-height rect.
            bool bSelect = false;
            if (targetRectTrans != null)
            {
                Vector2 localPoint = Vector2.one;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(targetRectTrans, screenPoint, targetCam, out localPoint);
                Rect rrect = targetRectTrans.rect;
                localPoint.x += targetRectTrans.pivot.x * rrect.width;
                localPoint.y += targetRectTrans.pivot.y * rrect.height;
                if (rrect.width != 0 && rrect.height != 0)
                {
                    float u = localPoint.x / rrect.width;
                    float v = localPoint.y / rrect.height;

                    try
                    {
                        if (u >= 0 && u <= 1 && v >= 0 && v <= 1)
                        {
                            float val = texture.GetPixelBilinear(u, v).a;
                            if (val >= MIN_SELECTED_ALPHA)
                            {
                                return true;
                            }
                        }
                    }
                    catch (UnityEngine.UnityException e)
                    {
                        LogHelper.LogError(e, "");
                    }

                }


            }

            return bSelect;

        }

        private static bool IsPixelNotTransparent(RawImage rawImage, Texture2D texture, Vector2 screenPoint, Camera targetCam)
        {
            Vector2 localPoint;
            // The local point is relative to the pivot, and adding pivot times size moves it to
            // the bottom-left corner; for a 200×100 rect with pivot (0.5,0.5), local (-50,25)
            // becomes (50,75), so u = 0.25 and v = 0.75 before uvRect.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rawImage.rectTransform, screenPoint, targetCam, out localPoint);
            Rect rrect = rawImage.rectTransform.rect;
            localPoint.x += rawImage.rectTransform.pivot.x * rrect.width;
            localPoint.y += rawImage.rectTransform.pivot.y * rrect.height;
            Rect uvRect = rawImage.uvRect;
            // The normalized position is mapped into the RawImage's uvRect; with uvRect
            // (0,0,0.5,1), u = 0.25 becomes 0.125. Points outside 0–1 after this are misses.
            float u = localPoint.x / rrect.width * uvRect.width + uvRect.x;
            float v = localPoint.y / rrect.height * uvRect.height + uvRect.y;
            try
            {
                if (u >= 0 && u <= 1 && v >= 0 && v <= 1)
                {
                    float val = texture.GetPixelBilinear(u, v).a;
                    if (val >= MIN_SELECTED_ALPHA)
                    {
                        return true;
                    }
                }
            }
            catch (UnityEngine.UnityException e)
            {
                LogHelper.LogError(e, "");
            }

            return false;
        }

        //异形图片选择,请检查Sprite属性 Read/write挡板
        private static bool IsPixelNotTransparent(Image image, Vector2 screenPoint, Camera targetCam)
        {
            // Sampling spreads 0–1 over the sprite's whole texture, and this overload catches
            // nothing, so read errors reach the caller's try.
            Sprite targetSp = image.overrideSprite;
            if (targetSp == null)
                return true;
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(image.rectTransform, screenPoint, targetCam, out localPoint);
            Rect rrect = image.rectTransform.rect;
            localPoint.x += image.rectTransform.pivot.x * rrect.width;
            localPoint.y += image.rectTransform.pivot.y * rrect.height;
            float u = localPoint.x / rrect.width;
            float v = localPoint.y / rrect.height;
            if (u >= 0 && u <= 1 && v >= 0 && v <= 1)
            {
                float val = targetSp.texture.GetPixelBilinear(u, v).a;
                if (val >= MIN_SELECTED_ALPHA)
                {
                    return true;
                }
            }
            return false;
        }


	public static List<Vector2> GetMinimizePointsInBox(GameObject target, Vector2 boxStart, Vector2 boxEnd, int threshold)
	{
		// The center comes first. Unless the box has no size, the four corners follow, then points
		// every threshold pixels along the bottom and top edges and along the left and right
		// edges, then an interior grid. For an 8×8 box with threshold 2, col = row = 4, giving 1 +
		// 4 + 8 + 6 + 9 = 28 points; the last bottom and top step lands on a corner again.
		List<Vector2> pointList = new List<Vector2>();

		Vector2 newStart = boxStart;
		Vector2 newEnd = boxEnd;

		GetMinimizeBox(target, ref newStart, ref newEnd);

		Vector2 center = (newEnd + newStart) * 0.5f;
		pointList.Add(center);

		// center equals newEnd only when start and end coincide, as after GetMinimizeBox finds no
		// overlap; then only the center is tested.
		if (center != newEnd)
		{
			pointList.Add(newStart);
			pointList.Add(newEnd);
			pointList.Add(new Vector2(newStart.x, newEnd.y));
			pointList.Add(new Vector2(newEnd.x, newStart.y));


			// Width is truncated to an int before the integer division, so a width of 7.5 pixels
			// gives 7 / 2 = 3 columns.
			int col = (int)(newEnd.x - newStart.x) / threshold;
			int row = (int)(newEnd.y - newStart.y) / threshold;

			if (col > 0)
			{
				for (int i = 1; i <= col; ++i)
				{
					pointList.Add(new Vector2(newStart.x + i * threshold, newStart.y));
					pointList.Add(new Vector2(newStart.x + i * threshold, newEnd.y));
				}
			}

			if (row > 0)
			{
				for (int i = 1; i < row; ++i)
				{
					pointList.Add(new Vector2(newStart.x, newStart.y + i * threshold));
					pointList.Add(new Vector2(newEnd.x, newStart.y + i * threshold));
				}
			}


			for (int i = 1; i < row; ++i)
			{
				for (int j = 1; j < col; ++j)
				{
					Vector2 offset = new Vector2(j * threshold, i * threshold);
					Vector2 point = newStart + offset;
					pointList.Add(point);
				}
			}

		}

		return pointList;
	}

	//获得物体在屏幕上的包围盒子，有利于提高检测效率
	private static void GetMinimizeBox(GameObject targetGo, ref Vector2 boxStart, ref Vector2 boxEnd)
	{
		// Orders the corners so boxStart holds the minimum x and y. If BoundsManager returns at
		// least four screen corners for the target, the object's rectangle is built from them. The
		// two rectangles overlap when, on each axis, their center distance is below half their
		// summed sizes. With fewer corners, the box is only reordered.
		Vector2 newStart = Vector2.zero;
		Vector2 newEnd = Vector2.zero;
		newStart.x = boxStart.x < boxEnd.x ? boxStart.x : boxEnd.x;
		newStart.y = boxStart.y < boxEnd.y ? boxStart.y : boxEnd.y;
		newEnd.x = boxStart.x > boxEnd.x ? boxStart.x : boxEnd.x;
		newEnd.y = boxStart.y > boxEnd.y ? boxStart.y : boxEnd.y;

		boxStart = newStart;
		boxEnd = newEnd;

		BoundsManager boundsMan = BoundsManager.Instance;

		Vector2[] corners = boundsMan.GetScreenCornorPoints(new List<Transform>{targetGo.transform });


		if (corners!=null&&corners.Length>3)
		{
			// The object rectangle takes its minimum x from corners[2], its minimum y from
			// corners[1], its maximum x from corners[3] and its maximum y from corners[0].
			Vector2 minPoint = new Vector2(corners[2].x, corners[1].y);
			Vector2 maxPoint = new Vector2(corners[3].x, corners[0].y);

			float sizex = newEnd.x - newStart.x;
			float sizey = newEnd.y - newStart.y;
			Vector2 box = (newStart + newEnd) * 0.5f;

			float borderx = maxPoint.x - minPoint.x;
			float bordery = maxPoint.y - minPoint.y;
			Vector2 rect = (minPoint + maxPoint) * 0.5f;

			float offsetx = Mathf.Abs(box.x - rect.x);
			float offsety = Mathf.Abs (box.y - rect.y);


			// Box (96,46) to (104,54) against object (0,0) to (98,200): offsets 51 < 53 and 50 <
			// 104, so the box is clipped to (96,46) to (98,54).
			if (offsetx < (sizex + borderx) * 0.5f && offsety < (sizey + bordery) * 0.5f)
			{
				boxStart.x = Mathf.Max (newStart.x, minPoint.x);
				boxStart.y = Mathf.Max (newStart.y, minPoint.y);
				boxEnd.x = Mathf.Min (newEnd.x, maxPoint.x);
				boxEnd.y = Mathf.Min (newEnd.y, maxPoint.y);

			}
			else
			{
				// With no overlap the box shrinks to its start point, so only that one point is
				// sampled.
				boxEnd = boxStart;
			}

		}

	}

    }
}

/*
 * Lays out a photo wall as a horizontal row of images and animates the entry fade-in, hover
 * growth, click-to-enlarge and timed auto-play highlighting with DOTween. InitImgState sizes the
 * wall from the item count and registers OnAutoFunc with the auto-play manager. It then kills
 * earlier tweens, resets selection and starts a staggered entry animation, which turns canClick on
 * only when its last sequence completes. The pointer handlers and OnAutoFunc share currentClickID,
 * so one item at a time is enlarged while the others are dimmed. Each sequence is kept in seqs or
 * PhotoWallImageItemTween so that ClearSeqs and Destroy can kill it.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using _3DPPT_IMAGE;

namespace PhotoWallAnimStyle
{
	[PWAnimStyle(PhotoWallShowType.TypeExtend)]
	public class PWAnimExtend : IPhotoWallAnimStyle
	{
		/// <summary>
		/// Holds the pending delayed call that starts auto-play, so a later InitImgState can cancel
		/// it before scheduling another.
		/// </summary>
		private Tween CallAuto;

		/// <summary>
		/// Kills the sequence stored for one item and drops its entry; does nothing if the item has
		/// none.
		/// </summary>
		private void CleanTween(PhotoWallImageItem photoWall)
		{
			if (PhotoWallImageItemTween.ContainsKey(photoWall))
			{
				if (PhotoWallImageItemTween[photoWall] != null)
				{
					PhotoWallImageItemTween[photoWall].Kill();
				}
				PhotoWallImageItemTween.Remove(photoWall);
			}
		}
		public void InitImgState(PhotoWallComp photoWallComp, DelegateVoid OnInitTweensCompleted, bool cansnapot = true)
		{
			try
			{
				if (photoWallComp == null)
				{
					return;
				}
				// Cancels a preview coroutine left by an earlier init, so only the latest layout
				// raises UpdateRender.
				StopWaitPreviewTextBackground();
				// With defaults Itemdis 10 and base zone width 800, ten items give (800 - 90) / 10
				// = 71 per item. Five items keep width 100 and shrink the zone to 5 * 100 + 4 * 10
				// = 540.
				if (photoWallComp.imageItemList.Count >= 8)
				{
					Zonewith = oldZoneW;
					// 用最大宽度除以显示数量（有个Itemwhid宽度补偿）重新计算下每张的宽
					itemwidth = (Zonewith - Itemdis * (photoWallComp.imageItemList.Count - 1)) / photoWallComp.imageItemList.Count;
				}
				else
				{
					//小于8张用原始宽计算
					itemwidth = olditemwidth;
					// 根据宽求总宽
					Zonewith = photoWallComp.imageItemList.Count * itemwidth + (photoWallComp.imageItemList.Count - 1) * Itemdis;
				}

				//初始化范围碰撞体积
				photoWallComp.TransRect.sizeDelta = new Vector2(Zonewith, Zonehight);
				// The collider matches the rect and sits centred, so the whole row area receives
				// pointer hits.
				photoWallComp.bordler.size = new Vector3(Zonewith, Zonehight, 1);
				photoWallComp.bordler.center = Vector3.zero;
				// Gives the manager the item count and OnAutoFunc, which it calls back with an
				// item index.
				photoWallComp.autoPlayManager.Register(photoWallComp.imageItemList.Count, 1, OnAutoFunc, photoWallComp);
				// Per-item sequences must be killed before the dictionary is cleared; otherwise
				// they would keep running on the items.
				foreach (KeyValuePair<PhotoWallImageItem, Sequence> item in PhotoWallImageItemTween)
				{
					if (item.Value != null)
					{
						item.Value.Kill();
					}
				}
				ClearSeqs();
				PhotoWallImageItemTween.Clear();
				// A value of -1 means no item is hovered or enlarged. Clicking stays off until the
				// entry animation's last sequence completes.
				currentSelectID = -1;
				currentClickID = -1;
				offsetX = 0;
				canDrag = false;
				canClick = false;
				// 创建时从左往右刷新
				Offsetanim(photoWallComp, 0, true, OnInitTweensCompleted);

				// Auto-play begins 2 seconds after layout. Any call still pending from a previous
				// init is killed first, so only one StartAutoPlay fires.
				if (photoWallComp.itemDataPhotoWall.PlayMode == PhotoWallPlayMode.AutoPlay)
				{
					if (CallAuto != null)
					{
						CallAuto.Kill();
					}
					CallAuto = DOVirtual.DelayedCall(2f, () =>
					{
						StartAutoPlay(photoWallComp);
					});
				}
				if (cansnapot)
				{
					// The handle is kept so that the next InitImgState can stop this coroutine.
					_previewTask = ND3DPPTCommon.Task.CreateTask(WaitPreviewTextBackground(photoWallComp));
				}
			}
			catch (Exception es)
			{
				// Only the message is logged, and the layout may be left partly applied.
				UnityEngine.Debug.LogError("PWAnimEnd :: InitImgState ::" + es.Message);
			}

		}
		/// <summary>
		/// Waits half a second, then raises UpdateRender with this style as the sender. Nothing
		/// happens if no handler is attached.
		/// </summary>
		IEnumerator WaitPreviewTextBackground(PhotoWallComp photoWallComp)
		{
			yield return new WaitForSeconds(0.5f);
			if (PWAnimCommon.UpdateRender != null)
			{
				PhotoWallEventArgs arg = new PhotoWallEventArgs();
				arg.PhotoWall = photoWallComp;
				PWAnimCommon.UpdateRender(this, arg);
			}
		}
		void StopWaitPreviewTextBackground()
		{
			if (_previewTask != null)
			{
				_previewTask.Stop();
				_previewTask = null;
			}
		}

		private void callback(System.Object obj)
		{

		}

		/// <summary>
		/// Resets each item's corner skew, rotation, anchors and pivot to the centre. It then
		/// places items left to right, advancing start_offset by each returned width plus gap.
		/// </summary>
		private void Offsetanim(PhotoWallComp photoWallComp, float offsetx, bool doAphAnim = false, DelegateVoid OnInitTweensCompleted = null)
		{
			List<PhotoWallImageItem> items = photoWallComp.imageItemList;
			// 创建时从左往右刷新
			float start_offset = offsetx;
			for (int i = 0; i < items.Count; i++)
			{
				PhotoWallImageItem photoWallImageItem = items[i];
				photoWallImageItem.itemImg.cornerOffsetTL = Vector3.zero;
				photoWallImageItem.itemImg.cornerOffsetTR = Vector3.zero;
				photoWallImageItem.itemImg.cornerOffsetBL = Vector3.zero;
				photoWallImageItem.itemImg.cornerOffsetBR = Vector3.zero;
				photoWallImageItem.gameObject.SetActive(true);
				RectTransform rt = photoWallImageItem.GetComponent<RectTransform>();
				rt.transform.rotation = Quaternion.Euler(Vector3.zero);
				rt.anchorMin = new Vector2(.5f, .5f);
				rt.anchorMax = new Vector2(.5f, .5f);
				rt.pivot = new Vector2(.5f, .5f);
				float size = ItemDoAnim(photoWallComp, i, start_offset, doAphAnim, OnInitTweensCompleted);
				start_offset += size;
			}
			// Measures the room left after the last item, excluding its trailing gap. Five items
			// of width 100 give start_offset 550, so 540 - (550 - 10) = 0 and rightLimit is left
			// alone.
			float isniffen = Zonewith - (start_offset - Itemdis);
			if (isniffen > 0)
			{
				rightLimit = 0;
			}
		}
		/// <summary>
		/// Sizes and positions one item, optionally starts its entry tween, and returns its width
		/// plus Itemdis for the next offset.
		/// </summary>
		private float ItemDoAnim(PhotoWallComp photoWallComp, int index, float startoff, bool doAphAnim, DelegateVoid OnInitTweensCompleted)
		{
			PhotoWallImageItem rawImageobj = photoWallComp.imageItemList[index];

			float w = itemwidth;// 固定宽;
			float h = Zonehight;//固定高

			//根据应用方案改变大小
			if (photoWallComp.itemDataPhotoWall.ImageShowType == ItemImageShowType.RealSize)
			{
				// A 400x200 texture gives 0.5 and a height of 150 in a zone 300 high. A 1000x100
				// texture gives 30, which is raised to the floor of 75. Portrait textures, with a
				// ratio above 1, keep the full zone height.
				float ss = (float)rawImageobj.ItemTex.height / (float)rawImageobj.ItemTex.width;
				if (ss <= 1)//宽度大于高度的情况
				{
					h = Zonehight * ss;
					h = Mathf.Max(Zonehight * 0.25f, h);
				}
			}
			rawImageobj.transform.localRotation = Quaternion.Euler(Vector3.zero);
			rawImageobj.rect.sizeDelta = new Vector2(w, h);
			rawImageobj.boxCollider.size = new Vector3(w, h, 1);
			// oldSize and oldpoint record the resting size and centre; hover and click both grow
			// from these values and return to them.
			rawImageobj.oldSize = new Vector2(w, h);
			// The x value is the item centre measured from the zone centre. With the first item in
			// a 540-wide zone: 0 - 270 + 50 = -220.
			Vector3 point = new Vector3(startoff - Zonewith / 2 + w / 2, 0, 0);

			rawImageobj.oldpoint = point;
			if (doAphAnim)
			{
				//初始化图片位置
				rawImageobj.itemImg.color = new Color(1, 1, 1, 0);
				rawImageobj.rect.anchoredPosition3D = point;
				var seq = DOTween.Sequence();
				seqs.Add(seq);
				// Only the last index enables clicks and fires the callback. Its delay is the
				// longest and every sequence has the same durations, so it finishes last. With no
				// items, no sequence is made and canClick stays false.
				seq.OnComplete(() =>
				{
					if (index == photoWallComp.imageItemList.Count - 1)
					{
						// 整体入场动画播放完毕可以点击了
						canClick = true;
						if (OnInitTweensCompleted != null)
						{
							OnInitTweensCompleted();
						}
					}
				});
				// Item 4, for example, waits 0.2 s, then skews its left corners over 0.5 s while
				// fading in over 1 s, ending at 1.2 s. At rest the top-left corner is offset by
				// -ImgCornOffset/2 and the bottom-left by ImgCornOffset.
				float delaytime = index * 0.05f;
				seq.Append(DOVirtual.DelayedCall(delaytime, () =>
				{
				}, true));
				seq.Append(DOVirtual.Float(0, ImgCornOffset, 0.5f, (value) =>
				{
					rawImageobj.itemImg.cornerOffsetTL = new Vector3(0, -value / 2, 0);
					rawImageobj.itemImg.cornerOffsetBL = new Vector3(0, value, 0);
				}));
				seq.Join(DOVirtual.Float(0, 255, 1f, (value) =>
				{
					rawImageobj.itemImg.color = new Color(1, 1, 1, value / 255);
				}));
			}
			else
			{
				rawImageobj.itemImg.color = Color.white;
				rawImageobj.rect.anchoredPosition3D = new Vector2(startoff, Zonehight / 2 + h / 2);
			}

			//计算下一个偏移的位置=当前偏移+图片宽度
			w += Itemdis;
			return w;
		}
		public void SendPWAnimDrag(PhotoWallComp photoWallComp, Vector3 dragDeltaPoint)
		{
		}
		public void SendPWAnimDragBegain(PhotoWallComp photoWallComp, Vector3 dragDeltaPoint)
		{
		}
		public void SendPWAnimDragEnd(PhotoWallComp photoWallComp, Vector3 dragDeltaPoint)
		{
		}
		private Vector3 startpoint = Vector3.zero;
		private float oldoffset = 0;
		private Tween dragtwen = null;
		/// <summary>
		/// Hovering scales the resting size by 1.15 and moves the centre right by half the growth,
		/// so the left edge stays put. For width 100 that gives 115, shifted 7.5, and the item is
		/// pulled forward to z -0.2.
		/// </summary>
		private void ItemHoverChange(PhotoWallComp photoWallComp, int index, bool ishover)
		{
			List<PhotoWallImageItem> items = photoWallComp.imageItemList;
			PhotoWallImageItem item = items[index];
			PhotoWallImageItem rawImageobj = photoWallComp.imageItemList[index];

			float w = rawImageobj.oldSize.x;
			float h = rawImageobj.oldSize.y;
			float targetW = w * 1.15f;
			float targeth = h * 1.15f;
			if (!ishover)
			{
				targetW = w;
				targeth = h;
			}
			item.rect.sizeDelta = new Vector2(targetW, targeth);
			item.boxCollider.size = new Vector3(targetW, targeth, 1);
			Vector3 point = new Vector3(item.oldpoint.x, 0, 0);
			if (ishover)
			{
				point = new Vector3(item.oldpoint.x + (targetW - w) / 2, 0, -0.2f);
			}
			item.rect.anchoredPosition3D = point;

			if (ishover)
			{
				item.itemImg.color = new Color(1, 1, 1, 1);
			}
			else
			{
				// While some item is enlarged, an item the pointer leaves goes back to the dimmed
				// colour instead of full white.
				if (currentClickID == -1)
				{
					item.itemImg.color = new Color(1, 1, 1, 1);
				}
				else
				{
					item.itemImg.color = new Color(83f / 255, 83f / 255, 83f / 255, 190f / 255);
				}
			}
		}

		/// <summary>
		/// Clicking the enlarged item collapses it and restores every item's colour. Clicking
		/// another item collapses the old one and enlarges the new one, moved to last sibling so it
		/// draws over its neighbours. SetItemState runs before currentClickID changes because it
		/// reads the old id to know which item to dim.
		/// </summary>
		public void ItemOnPointerClick(PhotoWallComp photoWallComp, int index)
		{
			if (!canClick)
				return;
			if (currentClickID == index)
			{
				SetItemState(photoWallComp, -1, false);
				currentClickID = -1;
				ShowClick(photoWallComp, index, false);

			}
			else
			{
				SetItemState(photoWallComp, index, true);
				if (currentClickID >= 0)
				{
					ShowClick(photoWallComp, currentClickID, false);
				}
				currentClickID = index;
				photoWallComp.imageItemList[index].transform.SetAsLastSibling();
				ShowClick(photoWallComp, index, true);
			}
		}



		/// <summary>
		/// With index below 0, every item becomes full white. A first selection whitens the target
		/// and dims all others to grey 83/255 at alpha 190/255. Switching dims only the old item
		/// and whitens the new one. With isshow false, only the given item is dimmed.
		/// </summary>
		private void SetItemState(PhotoWallComp photoWallComp, int index, bool isshow = false)
		{
			if (index >= 0)
			{
				if (currentClickID < 0 && isshow)
				{
					for (int i = 0; i < photoWallComp.imageItemList.Count; i++)
					{
						if (index == i)
						{
							photoWallComp.imageItemList[i].itemImg.color = new Color(1, 1, 1, 1);
						}
						else
						{
							photoWallComp.imageItemList[i].itemImg.color = new Color(83f / 255, 83f / 255, 83f / 255, 190f / 255);
						}
					}
				}
				else if (currentClickID >= 0 && isshow)
				{
					photoWallComp.imageItemList[currentClickID].itemImg.color = new Color(83f / 255, 83f / 255, 83f / 255, 190f / 255);
					photoWallComp.imageItemList[index].itemImg.color = new Color(1, 1, 1, 1);
				}
				else if (!isshow)
				{
					photoWallComp.imageItemList[index].itemImg.color = new Color(83f / 255, 83f / 255, 83f / 255, 190f / 255);
				}
			}
			else
			{
				for (int i = 0; i < photoWallComp.imageItemList.Count; i++)
				{
					photoWallComp.imageItemList[i].itemImg.color = new Color(1, 1, 1, 1);
				}
			}

		}
		/// <summary>
		/// Enlarging sets the height to 1.15 times the resting height and derives the width from
		/// the texture's aspect ratio. The centre moves left by half the growth, so the right edge
		/// stays fixed. Example: resting 100x300 with a 400x200 texture gives 345 high and 690
		/// wide, shifted 295 left. The corner skew runs from ImgCornOffset to 0 when showing and
		/// back when hiding.
		/// </summary>
		private void ShowClick(PhotoWallComp photoWallComp, int index, bool ishow)
		{
			PhotoWallImageItem rawImageobj = photoWallComp.imageItemList[index];
			if (PhotoWallImageItemTween.ContainsKey(rawImageobj))
			{
				if (PhotoWallImageItemTween[rawImageobj] != null)
				{
					PhotoWallImageItemTween[rawImageobj].Kill();
				}
			}
			PhotoWallImageItemTween.Remove(rawImageobj);
			float w = rawImageobj.oldSize.x;
			float h = rawImageobj.oldSize.y;
			float targetW = w;
			float targeth = h;

			CleanTween(rawImageobj);
			Vector3 targetPoint = new Vector3(rawImageobj.oldpoint.x, 0, 0);
			float targetend = ImgCornOffset;
			float rule = 0;
			if (ishow)
			{
				rule = ImgCornOffset;
				targetend = 0;
				targeth = h * 1.15f;
				targetW = targeth * rawImageobj.ItemTex.width / rawImageobj.ItemTex.height;
				targetPoint = new Vector3(rawImageobj.oldpoint.x - (targetW - w) / 2, 0, -0.8f);
			}
			// The width tween starts from the current width, so an interrupted animation continues
			// from where it stopped.
			float oldw = rawImageobj.rect.sizeDelta.x;
			var seq = DOTween.Sequence();
			seqs.Add(seq);
			// Snaps to the exact final size, collider and position. Clicks are re-enabled only
			// outside auto-play.
			seq.OnComplete(() =>
			{
				if (photoWallComp.itemDataPhotoWall.PlayMode != PhotoWallPlayMode.AutoPlay)
					canClick = true;
				rawImageobj.rect.sizeDelta = new Vector2(targetW, targeth);
				rawImageobj.boxCollider.size = new Vector3(targetW, targeth, 1);
				rawImageobj.rect.anchoredPosition3D = targetPoint;
			});
			seq.Append(DOVirtual.Float(rule, targetend, 0.6f, (value) =>
			{
				rawImageobj.itemImg.cornerOffsetTL = new Vector3(0, -value / 2, 0);
				rawImageobj.itemImg.cornerOffsetBL = new Vector3(0, value, 0);
			}).OnComplete(() =>
			{
				rawImageobj.itemImg.cornerOffsetTL = new Vector3(0, -targetend / 2, 0);
				rawImageobj.itemImg.cornerOffsetBL = new Vector3(0, targetend, 0);
			}).SetEase(Ease.InSine));
            seq.Join(DOVirtual.Float(oldw, targetW, 0.6f, (value) =>
            {
                rawImageobj.rect.sizeDelta = new Vector2(value, targeth);
                rawImageobj.boxCollider.size = new Vector3(value, targeth, 1);
                // A growing item animates at z -0.8 and a shrinking one at -0.6, keeping two items
                // that switch at once at different depths. On completion, a hidden item returns to
                // z 0.
                float targetZ = -0.8f;
                if (targetW <= oldw)
                {
                    targetZ = -0.6f;
                }
                Vector3 point = new Vector3(rawImageobj.oldpoint.x - (value - w) / 2, 0, targetZ);
                rawImageobj.rect.anchoredPosition3D = point;

            }).SetEase(Ease.InSine));

			// Add would throw on a duplicate key; the removal and CleanTween above ensure this
			// item has no entry.
			PhotoWallImageItemTween.Add(rawImageobj, seq);
		}
		public void ItemOnPointerEnter(PhotoWallComp photoWallComp, int index)
		{
			// Hover is ignored during the entry animation, while clicks are off in auto-play, and
			// for the enlarged item.
			if (!canClick)
				return;
			// 如果是点击后的ID则忽略掉
			if (currentClickID == index)
			{
				return;
			}
			else
			{
				if (currentSelectID == index)
					return;
				ItemHoverChange(photoWallComp, index, true);
			}
		}

		public void ItemOnPointerExit(PhotoWallComp photoWallComp, int index)
		{
			if (!canClick)
				return;
			// 如果是点击后的ID则忽略掉
			if (currentClickID == index)
			{
				return;
			}
			else
			{
				if (currentSelectID == index)
				{
					// Leaving restores the resting size and position from oldSize and oldpoint.
					currentSelectID = -1;
				}
				ItemHoverChange(photoWallComp, index, false);

			}
		}

		// 按下
		public void ItemOnpressClick(PhotoWallComp photoWallComp, int index)
		{
			if (!canClick)
			{
				return;
			}
		}
		/// <summary>
		/// Kills every sequence started by the entry and click animations and empties the list;
		/// entries are not removed as they finish.
		/// </summary>
		public void ClearSeqs()
		{
			if (seqs != null)
			{
				for (int i = 0; i < seqs.Count; i++)
				{
					Sequence seq = seqs[i];
					if (seq != null)
					{
						seq.Kill();
					}
				}
				seqs.Clear();
			}
		}
		/// <summary>
		/// Kills all tweens, then flattens every item's corners and sets its colour to full white.
		/// </summary>
		public void Destroy(PhotoWallComp photoWallComp)
		{
			if (dragtwen != null)
			{
				dragtwen.Kill();
			}
			ClearSeqs();
			foreach (KeyValuePair<PhotoWallImageItem, Sequence> item in PhotoWallImageItemTween)
			{
				if (item.Value != null)
				{
					item.Value.Kill();
				}
			}
			PhotoWallImageItemTween.Clear();
			int need_refresh_count = photoWallComp.imageItemList.Count;
			for (int i = 0; i < need_refresh_count; i++)
			{
				PhotoWallImageItem photoWallImageItem = photoWallComp.imageItemList[i];
				photoWallImageItem.itemImg.cornerOffsetTL = Vector3.zero;
				photoWallImageItem.itemImg.cornerOffsetTR = Vector3.zero;
				photoWallImageItem.itemImg.cornerOffsetBL = Vector3.zero;
				photoWallImageItem.itemImg.cornerOffsetBR = Vector3.zero;
				photoWallImageItem.itemImg.color = new Color(1, 1, 1, 1);
			}
		}
		//编辑删除处理
		public void EidteRemove(PhotoWallComp photoWallComp)
		{
			// Reuses the click toggle to collapse the enlarged item. It does nothing when no item
			// is enlarged, or while canClick is false.
			if (currentClickID == -1)
				return;
			ItemOnPointerClick(photoWallComp, currentClickID);
		}
		public List<PhotoWallImageItem> VisiblePhotoWallItem()
		{
			return null;
		}

		#region 自动播放
		public void StartAutoPlay(PhotoWallComp photoWallComp)
		{
			UnityEngine.Debug.LogError("StartAutoPlay");
			// Runs only when the manager's object is active; clicking is turned off and any
			// remembered clicked index is forgotten.
			if (!photoWallComp.autoPlayManager.gameObject.activeSelf)
				return;
			canClick = false;
			currentClickID = -1;
			photoWallComp.autoPlayManager.StartAutoPlay();
		}
		/// <summary>
		/// Mirrors ItemOnPointerClick but ignores canClick. It returns only when the wall is not in
		/// AutoPlay mode.
		/// </summary>
		private void OnAutoFunc(PhotoWallComp photoWallComp, int index)
		{
			if (photoWallComp.itemDataPhotoWall.PlayMode != PhotoWallPlayMode.AutoPlay)
				return;
			if (currentClickID == index)
			{
				SetItemState(photoWallComp, -1, false);
				currentClickID = -1;
				ShowClick(photoWallComp, index, false);

			}
			else
			{
				SetItemState(photoWallComp, index, true);
				if (currentClickID >= 0)
				{
					ShowClick(photoWallComp, currentClickID, false);
				}
				currentClickID = index;

				photoWallComp.imageItemList[index].transform.SetAsLastSibling();
				ShowClick(photoWallComp, index, true);
			}
		}
		/// <summary>
		/// Re-enables clicking but leaves any item the auto-play enlarged as it is.
		/// </summary>
		public void StopAutoPlay(PhotoWallComp photoWallComp)
		{
			if (!photoWallComp.autoPlayManager.gameObject.activeSelf)
				return;
			photoWallComp.autoPlayManager.StopAutoPlay();
			canClick = true;
		}
		#endregion
		//图片数量配置
		public int maxZoneShowItemNum = 20;
		//显示元素中心间隔
		public float Itemdis = 10;
		/// <summary>
		/// InitImgState overwrites Zonewith each time; oldZoneW and olditemwidth keep the base
		/// values it recomputes from.
		/// </summary>
		public float Zonewith = 800;
		public float Zonehight = 300;
		//图片倾斜度
		float ImgCornOffset = 45;
		//当前选正在查看的tex
		public PhotoWallImageItem CurrentSelectItem = null;
		//检测下是否允许点击
		public bool canClick = true;
		//检测下是否允许拖动
		public bool canDrag = true;
		float itemwidth = 100;
		float offsetX = 0;
		int currentSelectID = -1;
		/// <summary>
		/// -1 means no item is enlarged; otherwise this is the index in imageItemList.
		/// </summary>
		int currentClickID = -1;
		List<Sequence> seqs = new List<Sequence>();
		/// <summary>
		/// ShowClick keeps at most one live sequence per item here, replacing any earlier one.
		/// </summary>
		Dictionary<PhotoWallImageItem, Sequence> PhotoWallImageItemTween = new Dictionary<PhotoWallImageItem, Sequence>();
		float olditemwidth = 100;
		float oldZoneW = 800;
		ND3DPPTCommon.Task _previewTask = null;
		float rightLimit = 0;
	}
}

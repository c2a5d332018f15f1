/*
 * Context-menu dialog that stacks menu elements under its own transform and places itself at the
 * cursor or beside a given RectTransform. OnEnter hooks the presenter's screen-effect start and
 * completion events to hide and reshow the menu. OnExit unhooks those events, unregisters every
 * element's mouse listeners and unloads unused assets. CreateMenu builds the elements and
 * positions the menu by the mouse; ClearMenu empties the list and destroys the child objects.
 */
using ND3DPPTCommon;
using SylaTec;
using System;
using System.Collections.Generic;
using DG.Tweening;
using PriviZo.InputEvent;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EltaTix
{
	[UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgcontextmenu.ab", Single =false)]
	internal class DlgNoFocusContextMenu : DlgBase
	{
		private List<MenuElement> elementList = new List<MenuElement>();

		/// <summary>
		/// 进场开始
		/// </summary>
		protected override void OnEnter()
		{
			base.OnEnter();
			IsAutoClose = true;
			PresenterViewController.Instance.OnScreenEffectStartEvent += OnScreenEffectStart;
			PresenterViewController.Instance.OnScreenEffectCompletedEvent += OnScreenEffectCompleted;
		}

		/// <summary>
		/// 离线时移除监听
		/// </summary>
		protected override void OnExit()
		{
			base.OnExit();

			if (elementList != null)
			{
				// Each element registered mouse listeners in its Create, so they are removed here.
				// Without this step the handlers would stay registered on MouseManager after the
				// dialog closes.
				for (int i=0;i< elementList.Count; i++)
				{
					elementList[i].DestoryMouseListener();
				}
			}
			else
			{
				LogHelper.Log("##  Cs: DlgContextMenu ,func: OnExit ,Error: elementList is null  ##", LogHelper.LogType.Info);
			}

			AssetUnloadHelper.UnloadUnusedAssets();
			PresenterViewController.Instance.OnScreenEffectStartEvent -= OnScreenEffectStart;
			PresenterViewController.Instance.OnScreenEffectCompletedEvent -= OnScreenEffectCompleted;
		}

		public void CreateMenu(List<MenuElement> list)
		{
			if (list != null && list.Count > 0)
			{
				// This keeps the caller's list itself, so ClearMenu's Clear empties that list too.
				this.elementList = list;
				for (int i = 0; i < list.Count; i++)
				{
					GameObject go = list[i].Create();
					if (go != null)
					{
						go.transform.SetParent(transform);
						go.transform.localPosition = Vector3.zero;
						go.transform.localScale = Vector3.one;
					}
					else
					{
						LogHelper.Log("##  Cs: DlgContextMenu ,func: CreateMenu ,Error: gameobject is null  ##", LogHelper.LogType.Info);
					}

				}
			}
			else
			{
				LogHelper.Log("##  Cs: DlgContextMenu ,func: CreateMenu ,Error: list is null  ##", LogHelper.LogType.Info);
			}
			// 根据鼠标的位置确定菜单显示的位置
			SetPosition();
		}

		public void ClearMenu()
		{
			if (elementList != null)
			{
				elementList.Clear();
			}

			Transform trans = transform;
			// Children are destroyed from the last index down. Destroy is deferred to the end of
			// the frame, so childCount does not shrink during the loop.
			for (int i = trans.childCount - 1; i >= 0; --i)
			{
				Destroy(trans.GetChild(i).gameObject);
			}
		}

		/// <summary>
		/// 设置菜单的位置根据鼠标位置
		/// </summary>
		public void SetPosition(Vector3 position)
		{		

			(transform as RectTransform).anchoredPosition3D = position;
		}

		/// <summary>
		/// 设置菜单的位置根据传入的transform，显示在transform的右边
		/// </summary>
		public void SetPosition(Transform trans)
		{
			Vector3[] worldPoints = new Vector3[4];
			(trans as RectTransform).GetWorldCorners(worldPoints);
			// Corner index 3 of GetWorldCorners is the bottom-right corner. It is projected to
			// screen space and then moved left by this menu's width.
			Vector2 screenPoints = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, worldPoints[3]);

			screenPoints.x -= (transform as RectTransform).rect.width;
			SetPosition(screenPoints);
		}

		public void SetAutoClose(bool isAutoClose)
		{
			IsAutoClose = isAutoClose;
		}

		/// <summary>
		/// 设置显示菜单
		/// </summary>
		private void SetPosition()
		{
			RectTransform rect = transform as RectTransform;

			//计算菜单的大小
			LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
			float w = rect.rect.width;
			float h = rect.rect.height;

			// 设置菜单位置根据鼠标的位置显示菜单
			Vector3 tempPos = Input.mousePosition;
			// Same cursor clamping as in the container class, but the result is not rounded to
			// whole pixels.
			if (tempPos.x + w > Screen.width)
			{
				if (tempPos.x < Screen.width)
				{
					tempPos.x = tempPos.x - w;
				}
				else
				{
					tempPos.x = Screen.width - w;
				}
			}
			if (tempPos.y < h)
			{
				if (tempPos.y > 0)
				{
					tempPos.y = tempPos.y + h;
				}
				else
				{
					tempPos.y = h;
				}
			}
			if (tempPos.x < 0)
			{
				tempPos.x = 0;
			}
			if (tempPos.y > Screen.height)
			{
				tempPos.y = Screen.height;
			}

			rect.anchoredPosition3D = tempPos;
		}

		private void OnScreenEffectStart()
		{
			// The menu is hidden while a screen effect plays and shown again when the effect
			// completes.
			transform.gameObject.SetActive(false);
		}

		private void OnScreenEffectCompleted()
		{
			transform.gameObject.SetActive(true);
		}
	}
}

/*
 * Floating toolbar for text and paragraph formatting that opens above the mouse and fades as the
 * pointer moves away. OnEnter attaches TextMenuBar and ParagraphMenuBar, may hide the paragraph
 * buttons, positions the panel and records its screen rectangle, and Update drives the fade from
 * that rectangle. While a TextMenuBar operation runs the fade is suspended. Afterwards it measures
 * only how far the pointer has moved beyond its closest approach, and it returns to normal fading
 * once the pointer is back over the toolbar. Escape, a non-mouse key, or a click outside the
 * toolbar and its friend dialogs closes it.
 */
using System;
using System.Collections.Generic;
using Autofac;
using SylaTec;
using PriviZo;
using PriviZo.DataProvider.BaseData;
using PriviZo.InputEvent;
using UnityEngine;

namespace EltaTix
{
	[UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgtextshortcuttool.ab")]
	internal class DlgTextShortcutTool : DlgBase, IDlgsFriend
	{
		/// <summary>
		/// FadeOut fades by distance from the toolbar. Immediately does no fading.
		/// ImmediatelyToFadeOut fades by distance beyond the closest point reached since the last
		/// operation ended.
		/// </summary>
		public enum ExitType
		{
			FadeOut,
			Immediately,
			ImmediatelyToFadeOut
		}
		
		private float margin = 15f;
		public ExitType exitType = ExitType.FadeOut;
		private Vector2 _leftBottom = Vector2.zero;
		private Vector2 _rightTop = Vector2.zero;
		
		protected override void OnEnter()
		{
			IsAutoClose = true;
			HaveFriendDlgs = haveFriendDlgs();
			
			TextMenuBar textMenuBar = transform.GetComponent<TextMenuBar>();
			if(textMenuBar == null)
				textMenuBar = transform.AddComponent<TextMenuBar>();
			if (textMenuBar == null)
				global::LogHelper.Log("Cs:DlgTextShortcutTool func:OnEnter error:未能获取到TextMenuBar", global::LogHelper.LogType.Error);
			
			ParagraphMenuBar paragraphBar = transform.GetComponent<ParagraphMenuBar>();
			if(paragraphBar == null)
				paragraphBar = transform.AddComponent<ParagraphMenuBar>();
			if (paragraphBar == null)
				global::LogHelper.Log("Cs:DlgTextShortcutTool func:OnEnter error:未能获取到ParagraphMenuBar", global::LogHelper.LogType.Error);
			
			// When this module item is inactive, the indent and alignment buttons under Top are
			// hidden; missing children are skipped by the null-conditional.
			if (!ModuleUIManager.Instance.IsItemActive("DlgTextShortcutTool_TextParagraph"))
			{
				List<string> childName = new List<string>
				{
					"BtnDecreaseIndent",
					"BtnIncreaseIndent",
					"BtnAlignLeft",
					"BtnAlignRight",
					"BtnAlignMiddle"
				};
				childName.ForEach(hideName => transform.Find("Top/" + hideName)?.gameObject.SetActive(false));
			}
			
			// The base enter runs before SetPosition, and the corners are read after it, so
			// _leftBottom and _rightTop hold the final screen placement. They are not updated
			// afterwards.
			base.OnEnter();
			SetPosition();
			Vector3[] worldCorners = new Vector3[4];
			(transform as RectTransform).GetWorldCorners(worldCorners);
			_leftBottom = RectTransformUtility.WorldToScreenPoint(SylaTec.CameraManager.UICamera, worldCorners[0]);
			_rightTop = RectTransformUtility.WorldToScreenPoint(SylaTec.CameraManager.UICamera, worldCorners[2]);
			
			textMenuBar.StartOperation += StartOperation;
			textMenuBar.EndOperation += EndOperation;
			KeyboardInputControl.Instance.AddResponseKeyboardTarget(gameObject, OnKeyBoardEventListener);
		}

		protected override void OnExit()
		{
			KeyboardInputControl.Instance.RemoveResponseKeyboardTarget(gameObject);
			UIManager.Instance.Close<DlgColorEdit>();
			base.OnExit();
		}

		public void Update()
		{
			switch (exitType)
			{
				case ExitType.FadeOut:
					FadeOut(GetDistanceFromTool(Input.mousePosition));
					break;
				case ExitType.Immediately:
					break;
				case ExitType.ImmediatelyToFadeOut:
					FadeOut(GetDistance());
					break;
			}

			if (Input.GetKeyDown(KeyCode.Escape))
			{
				UIManager.Instance.Close(this);
			}
		}

		/// <summary>
		/// distance / 200 gives the fade fraction. At 100 px alpha becomes 0.5. At 10 px it becomes
		/// 0.95, which SetAlpha raises to 1. Beyond 200 px the dialog closes. At exactly 200 px no
		/// branch applies and alpha keeps its previous value.
		/// </summary>
		private void FadeOut(float distance)
		{
			float currentHeight = distance / 200;
			if (currentHeight < 1 && !Mathf.Approximately(currentHeight, 0))
			{
				SetAlpha(1 - currentHeight);
			}

			if (Mathf.Approximately(currentHeight, 0))
			{
				SetAlpha(1f);
			}
			if (currentHeight > 1)
			{
				UIManager.Instance.Close(this);
			}
		}

		public void SetAlpha(float alpha)
		{
			CanvasGroup cg = transform.GetOrAddComponent<CanvasGroup>();
			if (cg != null)
			{
				// Alphas above 0.9 snap to fully opaque, so small moves near the toolbar do not
				// dim it.
				if (alpha > 0.9f)
				{
					alpha = 1f;
				}
				cg.alpha = alpha;
			}
		}

		/// <summary>
		/// Returns how far the point lies outside the recorded screen rectangle, taking the larger
		/// of the horizontal and vertical overshoot; any point inside gives 0. For example, 30 px
		/// left of and 50 px above the rectangle gives 50.
		/// </summary>
		private float GetDistanceFromTool(Vector3 mousePosition)
		{
			float distance = 0;
			if (mousePosition.x < _leftBottom.x)
			{
				distance = Mathf.Max(distance, _leftBottom.x - mousePosition.x);
			}
			else if (mousePosition.x > _rightTop.x)
			{
				distance = Mathf.Max(distance, mousePosition.x - _rightTop.x);
			}

			if (mousePosition.y < _leftBottom.y)
			{
				distance = Mathf.Max(distance, _leftBottom.y - mousePosition.y);
			}
			else if (mousePosition.y > _rightTop.y)
			{
				distance = Mathf.Max(distance, mousePosition.y - _rightTop.y);
			}

			return distance;
		}

		/// <summary>
		/// Keeps LastMousePosition at the closest point to the toolbar seen so far and returns how
		/// much farther the pointer is now. Moving closer updates that reference and returns 0, and
		/// once the reference lies on the toolbar the mode switches back to FadeOut.
		/// </summary>
		private float GetDistance()
		{
			float distance = 0;
			Vector3 currentPosition = Input.mousePosition;
			if (GetDistanceFromTool(currentPosition) < GetDistanceFromTool(LastMousePosition))
			{
				LastMousePosition = currentPosition;
			}
			else
			{
				distance = GetDistanceFromTool(currentPosition) - GetDistanceFromTool(LastMousePosition);
			}

			if (GetDistanceFromTool(LastMousePosition) <= 0)
			{
				exitType = ExitType.FadeOut;
			}

			return distance;
		}

		private Vector3 LastMousePosition = new Vector3();

		/// <summary>
		/// Sets the panel's position to the cursor raised by margin plus its own height (cursor y
		/// 300, height 40, margin 15 gives 355), then adjusts near screen edges. When a
		/// DlgContextMenu exists, its width and height also steer the placement, and that menu may
		/// be shifted left by its own width.
		/// </summary>
		private void SetPosition()
		{
			RectTransform refColorEditRect = null;
			var colorEditDlg = UIManager.Instance.GetExistDlg<DlgContextMenu>() as DlgContextMenu;
			if ( colorEditDlg != null )
			{
				refColorEditRect = colorEditDlg.transform as RectTransform;
			}
			Vector3 pos = Input.mousePosition;
			RectTransform selfPanelRect = transform as RectTransform;
			float selfPanelWidth = selfPanelRect.rect.width;
			float selfPanelHeight = selfPanelRect.rect.height;
			pos.y += (margin + selfPanelHeight);
			if (refColorEditRect != null)
			{
				float colorPanelWidth = refColorEditRect.rect.width;
				float colorPanelHeight = refColorEditRect.rect.height;
				if (Input.mousePosition.y < 0)
				{
					pos.y = (margin + colorPanelHeight + selfPanelHeight);
				}
				else if(Input.mousePosition.y < colorPanelHeight && Input.mousePosition.y > selfPanelHeight + margin)
				{
					pos.y = Input.mousePosition.y - margin;
				}else if(Input.mousePosition.y < colorPanelHeight)
				{
					pos.y += colorPanelHeight;
				}
				if (pos.x < 0)
				{
					pos.x = 0;
					pos.y += (margin+selfPanelHeight);
				}
				if (Input.mousePosition.y > Screen.height)
				{
					pos.y = Screen.height - colorPanelHeight - margin;
				}
				else if (pos.y > Screen.height)
				{
					pos.y = Input.mousePosition.y - colorPanelHeight - margin;
				}
				if (pos.x + selfPanelWidth > Screen.width)
				{
					if (pos.x < Screen.width && Input.mousePosition.x + colorPanelWidth < Screen.width)
					{
						pos.x = pos.x - selfPanelWidth;
						refColorEditRect.anchoredPosition3D = refColorEditRect.anchoredPosition3D - new Vector3(colorPanelWidth, 0);
					}
					else if (pos.x < Screen.width && Input.mousePosition.x + colorPanelWidth > Screen.width)
					{
						pos.x = pos.x - selfPanelWidth;
					}
					else
					{
						pos.x = Screen.width - selfPanelWidth;
					}
				}
			}
			else
			{
				
				//处理右边
				if (pos.x + selfPanelWidth > Screen.width)
				{
					// Overflowing the right edge flips the panel to the cursor's left: with screen
					// width 1920, panel width 300 and cursor x 1800, x becomes 1500. A cursor
					// beyond the screen clamps x to the right edge instead.
					if (pos.x < Screen.width)
					{
						pos.x = pos.x - selfPanelWidth;
					}
					else
					{
						pos.x = Screen.width - selfPanelWidth;
					}
				}

				if (Input.mousePosition.y < 0)
				{
					pos.y = selfPanelHeight;
				}
				if (pos.x < 0)
				{
					pos.x = 0;
				}
				if (pos.y > Screen.height)
				{
					pos.y = Screen.height;
				}
			}

			pos.x = Mathf.RoundToInt(pos.x);
			pos.y = Mathf.RoundToInt(pos.y);
			selfPanelRect.anchoredPosition3D = pos;
		}


		void StartOperation()
		{
			SetFadeOut(false);
		}

		void EndOperation()
		{
			SetFadeOut(true);
		}

		/// <summary>
		/// Resetting LastMousePosition to the zero vector makes GetDistance measure from the screen
		/// origin until the pointer comes closer than that point.
		/// </summary>
		void SetFadeOut(bool active)
		{
			if (active)
			{
				exitType = ExitType.ImmediatelyToFadeOut;
				LastMousePosition = new Vector3();
			}
			else
			{
				exitType = ExitType.Immediately;
			}
		}

		#region IDlgsFriend
		public bool haveFriendDlgs()
		{
			return true;
		}

		/// <summary>
		/// A click closes the toolbar when it hits nothing, or hits something outside this panel
		/// that is not named Blocker; friend dialogs can still keep it open.
		/// </summary>
		protected override void AutoCloseSelf(MouseManager.ResonseInfo eventinfo)
		{
			bool isClose = false;
			if (eventinfo.objTarget == null)
			{
				isClose = true;
			}
			else
			{
				isClose = !eventinfo.objTarget.transform.IsChildOf(transform);
				if (isClose)
				{
					isClose = !eventinfo.objTarget.name.Equals("Blocker");
				}
			}

			if (HaveFriendDlgs && isClose)
			{
				isClose = closeDlgsWithFriend(eventinfo);
			}
			if (isClose)
			{
				UIManager.Instance.Close(this);
			}
		}
		
		/// <summary>
		/// Keeps the toolbar open when the click target lies under any open IDlgsFriend dialog,
		/// this one included.
		/// </summary>
		private bool closeDlgsWithFriend(MouseManager.ResonseInfo eventinfo)
		{
			var isClose = true;
			List<Transform> dlgFriendsList = new List<Transform>();
			var dlgs = UIManager.Instance.GetExistDlgs(typeof(IDlgsFriend));
			for (int i = 0; i < dlgs.Count; i++)
			{
				dlgFriendsList.Add((dlgs[i] as DlgBase).transform);
			}
			if (dlgFriendsList != null && dlgFriendsList.Count > 0)
			{
				for (int i = 0; i < dlgFriendsList.Count; i++)
				{
					if (eventinfo.objTarget != null && eventinfo.objTarget.transform.IsChildOf(dlgFriendsList[i]))
					{
						isClose = false;
						break;
					}
				}
			}

			return isClose;
        }
		
		/// <summary>
		/// Keys are ignored in Immediately mode, while an operation runs. Otherwise any key report
		/// without a mouse button closes the toolbar and gives focus back to the selected text.
		/// </summary>
		void OnKeyBoardEventListener(KeyboardManager.ResonseInfo eventinfo)
		{
			if (exitType == ExitType.FadeOut || exitType == ExitType.ImmediatelyToFadeOut)
			{
				if (eventinfo != null)
				{
					if (eventinfo.keys.Count >= 1 && !isMouse(eventinfo))
					{
						// 移除
						UIManager.Instance.Close(this);

						// 设置焦点
						SetFocusForText();
					}
				}
			}
		}

		/// <summary>
		/// Returns true when any reported key is a mouse button, even if keyboard keys come with
		/// it.
		/// </summary>
		bool isMouse(KeyboardManager.ResonseInfo eventinfo)
		{
			bool isInput = false;
			for (int i = 0; i < eventinfo.keys.Count; i++)
			{
				KeyCode key = eventinfo.keys[i];
				switch(key)
				{
					case KeyCode.Mouse0:
					case KeyCode.Mouse1:
					case KeyCode.Mouse2:
					case KeyCode.Mouse3:
					case KeyCode.Mouse4:
					case KeyCode.Mouse5:
					case KeyCode.Mouse6:
						isInput = true;
						break;
				}
			}
			return isInput;
		}

		/// <summary>
		/// Relies on the selection holding at least one item whose root carries a FocusItemText;
		/// only the first selected item is used.
		/// </summary>
		private void SetFocusForText()
		{
			// 获取当前所选中的对象
			List<BaseInstance> tmpSelectedList = Autofac.DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().GetSelectedItems();
			// 一定在文本的设置焦点接口里面，设置焦点
			FocusItemText focusItemText = tmpSelectedList[0].Root.transform.GetComponent<FocusItemText>();
			FocusControl.Instance.SetFocus(focusItemText);
		}
		#endregion
	}
}

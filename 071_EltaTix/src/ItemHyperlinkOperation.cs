/*
 * Shows hyperlink feedback for the item under the pointer, driven by the enter, over and exit
 * events of the required mouse handler and by the start of any hyperlink. In edit state a
 * hyperlink that may be invoked gets a tip, replaced by a hand cursor while Control is held. In
 * play state linked items get both cursor and tip. Tips open only after a 0.6 second coroutine,
 * and HideTip stops it and closes the tip dialog, so exit, disable or a hyperlink start removes a
 * pending or shown tip.
 */
namespace EltaTix
{
	using PriviZo.DataProvider.BaseData;
	using PriviZo.Hyperlink;
	using EltaTix.CursorSystem;
	using SylaTec;
	using GalroRo;
	using UnityEngine;
	using Autofac;

	/// <summary>
	/// 绑定超链接到组件上
	/// </summary>
	[RequireComponent(typeof(PPTMouseEventHandler))]
	internal class ItemHyperlinkOperation : MonoBehaviour
	{
		/// <summary>
		/// Guards HideHyperlinkCursor so the hand style is dequeued only after this component
		/// enqueued it.
		/// </summary>
		protected bool _showingHyperlinkCursor = false;
		protected bool _showingHyperlinkTip = false;
		protected bool _isOverObject = false;
		// 编辑状态下，只有创建了超链接的地方需要添加
		protected bool _isNeedAddTip = false;
		// 编辑状态下，文本超链接这个提示有条件添加
		protected bool _isTextNeedAddTip = false;

		/// <summary>
		/// Handle of the latest tip coroutine, kept so HideTip can stop a tip that was scheduled
		/// but has not opened yet.
		/// </summary>
		private Coroutine coroutine;

		protected virtual void OnEnable()
		{
			PPTMouseEventHandler h = this.GetComponent<PPTMouseEventHandler>();
			h.onEnterAction += OnMouseEnterObject;//为组件鼠标进入添加函数
			h.onExitAction += OnMouseExitObject;//为组件鼠标离开添加函数
			h.onOverAction += OnMouseOverObject;
			HyperLinkRule.Instance.hyperlinkStart += OnhyperlinkStart;
		}

		protected virtual void OnDisable()
		{
			PPTMouseEventHandler h = this.GetComponent<PPTMouseEventHandler>();
			// Runs before unsubscribing so a disabled item leaves no open tip or pending coroutine
			// behind.
			this.HideTip();
			h.onEnterAction -= OnMouseEnterObject;//删除组件鼠标进入绑定函数
			h.onExitAction -= OnMouseExitObject;//删除组件鼠标离开绑定函数
			h.onOverAction -= OnMouseOverObject;
			HyperLinkRule.Instance.hyperlinkStart -= OnhyperlinkStart;
		}

		private void OnhyperlinkStart(IHyperlinkData data)
		{
			HideTip();
		}

		//组件鼠标进入绑定函数
		protected virtual void OnMouseEnterObject(UnityEngine.EventSystems.PointerEventData eventData)
		{
			_isOverObject = true;//把鼠标标记的bool置为true
			var selection = Autofac.DependencyInjection.Container.Resolve<ItemSelection>();
			if (!selection.HasSelection(this.gameObject))
			{
				_isNeedAddTip = true;
			}
			DealMouseEnterHyperlink();
		}

		protected virtual void OnMouseOverObject()
		{
			if (_isOverObject)
			{
				var item = FileManager.Instance.GetItem(this.gameObject);
				if (item != null)
				{
					if (item is IHyperlinkInstance)
					{
						var hyperlinkdata = HyperLinkRule.Instance.GetItemHyperlinkDataOnMousePos(item);
						if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
						{
							var selection = Autofac.DependencyInjection.Container.Resolve<ItemSelection>();
							// Recomputed on every over event, so selecting the item while hovering
							// drops the hover hint from any tip that opens after the delay.
							_isNeedAddTip = !selection.HasSelection(this.gameObject);
							if (hyperlinkdata != null && HyperLinkRule.Instance.CheckCanInvokeHyperlinkInEditState(item))
							{
								// Holding Control swaps the tip for the hand cursor and returns
								// early. Releasing Control only removes the cursor, because this
								// handler never opens a tip.
								if ((Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)))
								{
									ShowHyperlinkCursor(item);
									HideTip();
									return;
								}
								else
								{
									HideHyperlinkCursor();
								}
							}
						}
					}
				}
			}
			else
			{
				this.HideTip();
			}
			
		}

		protected virtual void DealMouseEnterHyperlink()
		{
			BaseInstance item = FileManager.Instance.GetItem(this.gameObject);
			if (item != null)
			{
				if (item is IHyperlinkInstance)
				{
					DealHyperlinkTip(item, HyperLinkRule.Instance.GetItemHyperlinkDataOnMousePos(item));
				}
			}
		}

		protected virtual void DealHyperlinkTip(BaseInstance item, IHyperlinkData hyperlinkData)
		{
			if (item == null) return;

			if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
			{
				if (hyperlinkData != null)
				{
					if (HyperLinkRule.Instance.CheckCanInvokeHyperlinkInEditState(item))
					{
						// Control counts whether it is held or pressed this frame, and the data
						// must also allow a cursor change. If either check fails, the tip is shown
						// instead of the cursor.
						if (HyperLinkRule.Instance.GetHyperlinkChangeCursorPermit(hyperlinkData) && ((Input.GetKey(KeyCode.LeftControl) ||
							Input.GetKey(KeyCode.RightControl) || Input.GetKeyDown(KeyCode.LeftControl)) || Input.GetKeyDown(KeyCode.RightControl)))
						{
							ShowHyperlinkCursor(item);
							return;
						}
						else
						{
							ShowTip(hyperlinkData);
						}
					}
					else
					{
						HideTip();
					}
				}
			}
			else if (PPTStateManager.Instance.CurState == FSMStateEnum.Play)
			{
				if (hyperlinkData != null)
				{
					ShowHyperlinkCursor(item);
					ShowTip(hyperlinkData);
				}
				else
				{
					HideHyperlinkCursor();
					HideTip();
				}
			}
		}

		//组件鼠标离开绑定函数
		protected virtual void OnMouseExitObject(UnityEngine.EventSystems.PointerEventData eventData)
		{
			_isOverObject = false;
			_isNeedAddTip = false;
			_isTextNeedAddTip = false;
			DealMouseExitHyperlink();
		}

		protected virtual void DealMouseExitHyperlink()
		{
			HideHyperlinkCursor();
			HideTip();
		}

		protected void ShowHyperlinkCursor(BaseInstance item)
		{
			_showingHyperlinkCursor = true;
			// The hand cursor is bound to the item root, and OnHyperlinkCursorEnterUI supplies the
			// arrow style while the pointer is over UI.
			CursorManager.Enqueue(new CursorInfo()
			{
				cursorStyle = CursorStyle.Hand,
                bindObj = item.Root,
				priority = 4,
				enterUIAction = OnHyperlinkCursorEnterUI
			});
		}

		protected void HideHyperlinkCursor()
		{
			if (_showingHyperlinkCursor)
			{
				_showingHyperlinkCursor = false;
				CursorManager.Dequeue(CursorStyle.Hand);
			}
		}

		protected void ShowTip(IHyperlinkData hyperlinkData)
		{
			//获取提示文字信息
			string tipText = HyperLinkRule.Instance.GetHyperlinkTip(hyperlinkData);
			if (string.IsNullOrEmpty(tipText)) return;
			//显示文字提示
			ShowTipPanel(tipText);
		}

		//调用DlgHyperlinkShowTip界面来显示文字提示
		protected void ShowTipPanel(string tipText)
		{      
			// Each call starts a new coroutine and keeps only its handle, so HideTip stops only
			// the latest one.
			coroutine = StartCoroutine(ShowTip(tipText));
		}

		public void HideTip()
		{
			if (this.coroutine != null)
				StopCoroutine(coroutine);
			if (_showingHyperlinkTip)
			{
				_showingHyperlinkTip = false;
			}
			UIManager.Instance.Close<DlgHyperlinkShowTip>();
		}

		private System.Collections.IEnumerator ShowTip( string tipText)
		{
			// Because of this delay a quick pass shows no tip: exit calls HideTip before the wait
			// ends.
			yield return new WaitForSeconds(0.6f);
			//超链接
			if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
			{
				// The flags are read after the delay, so their values when the tip opens decide
				// whether the hover hint line is appended.
				if (_isNeedAddTip || _isTextNeedAddTip)
				{
					//需要添加状态提示
					tipText += "\n" + MultiLanguageDef.Hyperlink_HoverTip;
				}
			}

			Vector2 pos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			var tip = UIManager.Instance.Open<DlgHyperlinkShowTip>();
			_showingHyperlinkTip = true;
			tip.RefreashTextTip(pos, tipText);
		}

		private bool OnHyperlinkCursorEnterUI(out CursorStyle cursorStyle)
		{
			cursorStyle = CursorStyle.Arrow;
			return true;
		}
	}
}

/*
 * Shows a configurable cursor style while the pointer is over an item and removes it on exit, and
 * suspends this during screen effects from the presenter view controller. Whether the pointer is
 * over the item is tracked apart from whether the cursor is shown. When an effect completes, the
 * cursor therefore returns only if the pointer is still there. Drag state decides whether UI under
 * the pointer switches the cursor to the arrow.
 */
namespace EltaTix
{
	using PriviZo.DataProvider.BaseData;
	using EltaTix.CursorSystem;
	using UnityEngine;
	using UnityEngine.EventSystems;
	using SylaTec;
	using GalroRo;

	/// <summary>
	/// 绑定鼠标图形到组件上
	/// </summary>
	[RequireComponent(typeof(PPTMouseEventHandler))]
	public class ItemMouseCursor : MonoBehaviour
	{
		/// <summary>
		/// True only while the control cursor is shown, so it stays false during a screen effect
		/// even when the pointer is over the item.
		/// </summary>
		private bool _isMouseEnterObj = false;
		private bool _isDrag = false;
		/// <summary> 屏幕效果标记 </summary>
		private bool _isScreenEffect = false;
		/// <summary> 指针是否位于组件上(不受屏幕效果影响) </summary>
		private bool _isPointerOver = false;

		//鼠标进入组件时的标记点
		public static CursorStyle MouseOverCursorStyle = CursorStyle.SizeAll;

		protected virtual void OnEnable()
		{
			// Flags are reset because no events arrive while the component is disabled, and stale
			// hover or drag state would otherwise survive.
			_isMouseEnterObj = false;
			_isPointerOver = false;
			_isDrag = false;

			PPTMouseEventHandler h = this.GetComponent<PPTMouseEventHandler>();
			h.onEnterAction += OnMouseEnterObject;//为组件鼠标进入添加函数
			h.onExitAction += OnMouseExitObject;//为组件鼠标离开添加函数
			h.onBeginDragAction += OnBeginDragObject;
			h.onEndDragAction += OnEndDragObject;

			PresenterViewController.Instance.OnScreenEffectStartEvent += OnScreenEffectStart;
			PresenterViewController.Instance.OnScreenEffectCompletedEvent += OnScreenEffectCompleted;
		}

		protected virtual void OnDisable()
		{
			PPTMouseEventHandler h = this.GetComponent<PPTMouseEventHandler>();
			h.onEnterAction -= OnMouseEnterObject;//删除组件鼠标进入绑定函数
			h.onExitAction -= OnMouseExitObject;//删除组件鼠标离开绑定函数
			h.onBeginDragAction -= OnBeginDragObject;
			h.onEndDragAction -= OnEndDragObject;

			PresenterViewController.Instance.OnScreenEffectStartEvent -= OnScreenEffectStart;
			PresenterViewController.Instance.OnScreenEffectCompletedEvent -= OnScreenEffectCompleted;
		}

		//组件鼠标进入绑定函数
		protected virtual void OnMouseEnterObject(UnityEngine.EventSystems.PointerEventData eventData)
		{
			_isPointerOver = true;
			if (_isScreenEffect) { return; }
			//进入组件就把鼠标样式改为储存的样式
			ShowControlCursor();
			//把鼠标标记的bool置为true
			_isMouseEnterObj = true;
		}

		//组件鼠标离开绑定函数
		protected virtual void OnMouseExitObject(UnityEngine.EventSystems.PointerEventData eventData)
		{
			_isPointerOver = false;
			HideControlCursor();
			_isMouseEnterObj = false;
		}

		protected virtual void OnBeginDragObject(PointerEventData eventData)
		{
			if (_isScreenEffect) { return; }
			_isDrag = true;
		}

		protected virtual void OnEndDragObject(PointerEventData eventData)
		{
			_isDrag = false;
		}


		protected virtual void ShowControlCursor()
		{
			CursorManager.Enqueue(new CursorInfo()
			{
				cursorStyle = MouseOverCursorStyle,
				bindObj = this.gameObject,
				enterUIAction = OnMouseEnterUI
			});
		}

		protected virtual void HideControlCursor()
		{
			// Removal goes by style, and the style field is static, so changing it while a cursor
			// is shown makes this dequeue use the new style.
			CursorManager.Dequeue(MouseOverCursorStyle);
		}

		private bool OnMouseEnterUI(out CursorStyle cursorStyle)
		{
			// Over UI the arrow is requested only while hovering and not dragging; during a drag
			// this returns false with Normal.
			cursorStyle = CursorStyle.Normal;
			if (_isMouseEnterObj && !_isDrag)
			{
				cursorStyle = CursorStyle.Arrow;
				return true;
			}
			return false;
		}

		private void OnScreenEffectStart()
		{
			_isScreenEffect = true;
			HideControlCursor();
			_isMouseEnterObj = false;
		}

		private void OnScreenEffectCompleted()
		{
			_isScreenEffect = false;
			// The item is treated as hovered again after an effect only if the pointer is over it.
			if (_isPointerOver)
			{
				ShowControlCursor();
				_isMouseEnterObj = true;
			}
		}
	}
}

/*
 * Holds shared form state as a lazily created singleton. Initialize records the asset bundle path
 * and subscribes private setters to FormEventManager.Instance events, so each published value
 * lands in a read-only property for other form code to read. Destroy removes the same handlers,
 * but the properties keep their last values. Calling Initialize twice without Destroy subscribes
 * each handler twice; because every setter only assigns, the stored values still end up the same.
 */
using System;
using System.Collections.Generic;
using PriviZo.Form.Events;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;

namespace PriviZo.Form
{
	public class FormModule
	{
		static object _locker = new object();
		static FormModule _instance;

		FormModule(){}

		/// <summary>
		/// Double-checked locking: the outer null test skips the lock once the instance exists, and
		/// the inner test stops two threads that both passed the outer test from each creating an
		/// instance.
		/// </summary>
		public static FormModule Instance { 
			get {
				if (_instance == null) {
					lock (_locker) {
						if (_instance == null) {
							_instance = new FormModule();
						}
					}
				}
				return _instance;
			}
		}

		/// <summary>
		/// Stays null until Initialize runs; FormUtility.ReplaceShader reads it as the bundle path
		/// for shader lookups.
		/// </summary>
		public string AssetBundlePath { get; private set;}
		internal ItemFormComp CurrentSelectedItemForm{ get; private set; }
		/// <summary>
		/// 已废弃，无用。
		/// </summary>
		/// <value>The current selected item form list.</value>
		[Obsolete("Please don't use this.")]
		internal List<ItemFormComp> CurrentSelectedItemFormList {get; private set;}
		internal bool IsMousePress{ get; private set; }
		internal bool IsInputing{ get; private set; }
		internal FlyingText3DInput FlyingTextInput{ get; private set; }
		internal ItemText EditItemText{ get; private set; }
		internal int CurrentPageIndex { get; private set; }

		public void Initialize(string assetbundlePath)
		{
			AssetBundlePath = assetbundlePath;
			// Destroy must remove each handler with the same method group so the event stops
			// calling into this instance.
			FormEventManager.Instance.OnGetSelectCurrentItemEvent += SetCurrentSelectedItemForm;
			FormEventManager.Instance.OnGetSelectCurrentItemListEvent += SetCurrentSelectedItemFormList;
			FormEventManager.Instance.OnGetIsPressMouseEvent += SetIsMousePress;
			FormEventManager.Instance.OnGetIsInputingEvent += SetIsInputing;
			FormEventManager.Instance.OnGetFlyingTextInputEvent += SetFlyingTextInput;
			FormEventManager.Instance.OnGetEditItemTextEvent += SetEditItemText;
			FormEventManager.Instance.OnGetCurrentPageIndexEvent += SetCurrentPageIndex;
		}

		public void Destroy()
		{
			FormEventManager.Instance.OnGetSelectCurrentItemEvent -= SetCurrentSelectedItemForm;
			FormEventManager.Instance.OnGetSelectCurrentItemListEvent -= SetCurrentSelectedItemFormList;
			FormEventManager.Instance.OnGetIsPressMouseEvent -= SetIsMousePress;
			FormEventManager.Instance.OnGetIsInputingEvent -= SetIsInputing;
			FormEventManager.Instance.OnGetFlyingTextInputEvent -= SetFlyingTextInput;
			FormEventManager.Instance.OnGetEditItemTextEvent -= SetEditItemText;
			FormEventManager.Instance.OnGetCurrentPageIndexEvent -= SetCurrentPageIndex;
		}

		private void SetCurrentSelectedItemForm(ItemFormComp itemFormComp)
		{
			CurrentSelectedItemForm = itemFormComp;
		}

		private void SetCurrentSelectedItemFormList(List<ItemFormComp> itemFormCompList)
		{
			CurrentSelectedItemFormList = itemFormCompList;
		}

		private void SetIsMousePress(bool value)
		{
			// The comparison only skips writing an equal value; nothing else depends on whether it
			// changed.
			if (this.IsMousePress != value)
			{
				this.IsMousePress = value;
			}
		}

		/// <summary>
		/// 设置FlyingText3D插件中文本编辑状态
		/// </summary>
		/// <param name="value"></param>
		private void SetIsInputing(bool value)
		{
			if (this.IsInputing != value)
			{
				this.IsInputing = value;
			}
		}

		private void SetFlyingTextInput(FlyingText3DInput input)
		{
			this.FlyingTextInput = input;
		}

		private void SetEditItemText(ItemText itemText)
		{
			this.EditItemText = itemText;
		}

		private void SetCurrentPageIndex(int pageIndex)
		{
			if (this.CurrentPageIndex != pageIndex)
			{
				this.CurrentPageIndex = pageIndex;
			}
		}
	}
}

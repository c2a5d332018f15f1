/*
 * Holds a static font cache keyed by name, and a Unity Dropdown subclass that adds hover and
 * keyboard previews of list items. When the list opens, CreateBlocker wires each item toggle to
 * enter and exit handlers. Those handlers set highlightIndex and call OnPreview, which works with
 * OnCancelPreview through _previewIndex so that onPreview and onCancelPreview fire once per change
 * of item. Leaving the list locks preview; a half-second hover, a scroll of an overflowing list,
 * or keyboard navigation unlocks it. A real selection raises the choose-value event through
 * onValueChanged, clicking the current item again raises the non-value-changed event, and closing
 * the list unlocks and cancels any preview.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ND3DPPTCommon;
using PriviZo.InputEvent;
using SylaTec;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// A static cache shared by every caller, holding one font per name. AddToPool with an existing
    /// name replaces the entry without destroying the old font.
    /// </summary>
    internal class OSFontPool
    {
        private static Dictionary<string, Font> _fontsPool = new Dictionary<string, Font>();

        public static void AddToPool(string fontName, Font font)
        {
            _fontsPool[fontName] = font;
        }

        public static bool GetFont(string fontName, out Font font)
        {
            return _fontsPool.TryGetValue(fontName, out font); 
        }

        /// <summary>
        /// Returns the removed font, or null when the name is absent. The font itself is not
        /// destroyed.
        /// </summary>
        public static Font RemoveFont(string fontName)
        {
            Font font = null;

            if (_fontsPool.ContainsKey(fontName))
            {
                font = _fontsPool[fontName];
                _fontsPool.Remove(fontName);
            }

            return font;
        }

        public static void ClearPool()
        {
            _fontsPool.Clear();
        }

        /// <summary>
        /// Destroys every cached font before emptying the dictionary. ClearPool alone only drops
        /// the references.
        /// </summary>
        public static void ClearAndDestroy()
        {
            foreach (var item in _fontsPool)
                UnityEngine.Object.Destroy(item.Value);

            ClearPool();

            AssetUnloadHelper.UnloadUnusedAssets();
        }
    }
	public class TextDropdown : Dropdown, ILockPreview
    {
		/// <summary>
		/// Raised with the new value after a real selection change. AddChooseValueListener removes
		/// an action before adding it, so that method never registers the same action twice.
		/// </summary>
		private UnityEventInt ChooseValueAction = new UnityEventInt();
		/// <summary>
		/// Raised when the already-selected item is clicked again.
		/// </summary>
		private UnityEventInt NonValueChangedAction = new UnityEventInt();

		public UnityEventInt onPreview = new UnityEventInt();
		public UnityEventInt onCancelPreview = new UnityEventInt();
		public UnityEventInt onCreatePanel = new UnityEventInt();
		private int lastValue = 0;
		/// <summary>
		/// Index being previewed, or -1 when there is none. OnPreview compares against it to
		/// suppress repeat events for the same item.
		/// </summary>
		private int _previewIndex = -1;
		/// <summary>
		/// Written only through RealValue. A negative value makes CreateBlocker hide the checkmark
		/// of the selected item instead of recoloring it.
		/// </summary>
		protected int _realValue = 0;
		protected int highlightIndex = -1;

		public bool isLock
		{
			get;set;
		}

		/// <summary>
		/// Reading returns the dropdown's value, not _realValue. Writing records _realValue as well
		/// as setting the value.
		/// </summary>
		public int RealValue
		{
			get { return base.value; }
			set
			{
				_realValue = value;
				base.value = value;
			}
		}

		protected override void Awake()
		{
			base.Awake();

			AddValueChangeListener();
			tag = "Untagged";
		}
		
		protected override void OnEnable()
		{
			base.OnEnable();
			// The handler is registered only while the dropdown is enabled, and OnDisable removes
			// the same delegate.
			KeyboardManager.Instance.AddKeyboardEventListener(OnKeyboardEventListener);
		}
		
		protected override void OnDisable()
		{
			base.OnDisable();
			KeyboardManager.Instance.RemoveKeyboardEventListener(OnKeyboardEventListener);
		}

        public void AddValueChangeListener()
        {
			// Removing first means repeated calls leave exactly one OnValueChange subscription.
			RemoveValueChangeListener();
            onValueChanged.AddListener(OnValueChange);
        }

		public void RemoveValueChangeListener()
		{
			onValueChanged.RemoveListener(OnValueChange);
		}

		public void AddChooseValueListener(UnityAction<int> action)
		{
			ChooseValueAction.RemoveListener(action);
			ChooseValueAction.AddListener(action);
		}

		public void RemoveChooseValueListener(UnityAction<int> action)
		{
			ChooseValueAction.RemoveListener(action);
		}

		public void AddNonValueChangedListener(UnityAction<int> action)
		{
			NonValueChangedAction.RemoveListener(action);
			NonValueChangedAction.AddListener(action);
		}

		public void RemoveNonValueChangedListener(UnityAction<int> action)
		{
			NonValueChangedAction.RemoveListener(action);
		}

		private int ValueChangeFrameCount = 0;

        private void OnValueChange(int index)
		{
			// This frame stamp lets OnToggleItemValueChanged ignore toggle events raised in the
			// same frame as a real change, so a real change is never also reported as a
			// non-change.
			ValueChangeFrameCount = Time.frameCount;
			OnCancelPreview();
			ChooseValueAction.Invoke(value);
		}

		/// <summary>
		/// The base Dropdown calls this after building the list items, so the item toggles are
		/// active children at this point and can be wired before the blocker exists.
		/// </summary>
		protected override GameObject CreateBlocker(Canvas rootCanvas)
		{
			scrollRect = GetComponentInChildren<ScrollRect>();

			if (scrollRect != null)
			{
				// Scrolling over the list's ScrollRect goes to OnScrollRectValueChanged, which may
				// unlock preview.
				EventTrigger scrollMouseWheel = scrollRect.gameObject.AddComponent<EventTrigger>();
                EventTrigger.TriggerEvent scrollValueChanged = new EventTrigger.TriggerEvent();
				scrollValueChanged.AddListener(OnScrollRectValueChanged);
                scrollMouseWheel.triggers.Add(new EventTrigger.Entry() { callback = scrollValueChanged, eventID = EventTriggerType.Scroll });
			}
              
			// The value at open time. A later toggle event that finds the value unchanged counts
			// as a reselection of the current item.
			lastValue = value;
                
			Toggle[] toggles = GetComponentsInChildren<Toggle>();
			for (int i = 0; i < toggles.Length; i++)
			{
				toggles[i].onValueChanged.RemoveListener(OnToggleItemValueChanged);
				toggles[i].onValueChanged.AddListener(OnToggleItemValueChanged);

				// DropdownToggle items report hover and keyboard navigation through their own
				// events. Other toggles get pointer listeners attached to their GameObject
				// instead.
				if (toggles[i] is DropdownToggle)
				{
					DropdownToggle dt = toggles[i] as DropdownToggle;
					dt.onMouseEnter += OnMouseEnterItem;
					dt.onMouseExit += OnMouseExitItem;
					dt.onNavigationEnter += OnNavigationEnter;
					dt.OnNavigationExit += OnNavigationExit;
				}
				else
				{
					PointerEnterEventListener.Get(toggles[i].gameObject).AddListener(OnMouseEnterItem);
					PointerExitEventListener.Get(toggles[i].gameObject).AddListener(OnMouseExitItem);
				}

				// Keeps a copy of the item colors for the hover and SetToggle handlers. Because
				// the loop overwrites it whenever it differs, the last toggle's block wins.
				if (!_colorBlock.Equals(toggles[i].colors))
				{
					_colorBlock = toggles[i].colors;
				}

				if (toggles[i].isOn)
				{
					// With a non-negative real value, the selected item's text is recolored and
					// its toggle colors are reset at the end of the frame by SetToggle, after any
					// earlier task is stopped. With a negative real value, the selection is
					// cleared and the checkmark graphic is hidden.
					if (_realValue >= 0)
					{
						toggles[i].GetComponentInChildren<Text>().color = new Color32(0x09, 0x9D, 0xF7, 0xFF);
						if (_task != null)
							_task.Stop();
						
						_task = Task.CreateTask(SetToggle(toggles[i]), true);
					}
					else
					{
						if (EventSystem.current != null)
							EventSystem.current.SetSelectedGameObject(null);
						
						if (toggles[i].graphic != null)
							toggles[i].graphic.gameObject.SetActive(false);
					}
				}
			}

			GameObject Blocker = base.CreateBlocker(rootCanvas);
			
			Blocker.layer = LayerId.UI;

			AddBlockerListener(Blocker);
			// Passes the current preview index, which is -1 unless a preview is already active.
			onCreatePanel?.Invoke(_previewIndex);
			return Blocker;
		}

		/// <summary>
		/// Lets scrolling over the blocker, outside the list, still scroll the list through
		/// OnScrollBlocker. Subclasses may replace this wiring.
		/// </summary>
		protected virtual void AddBlockerListener(GameObject Blocker)
		{
			EventTrigger scrollMouseWheel = Blocker.AddComponent<EventTrigger>();
			EventTrigger.TriggerEvent scrollValueChanged = new EventTrigger.TriggerEvent();
			scrollValueChanged.AddListener(OnScrollBlocker);
			scrollMouseWheel.triggers.Add(new EventTrigger.Entry() { callback = scrollValueChanged, eventID = EventTriggerType.Scroll });
		}
        
		/// <summary>
		/// Closing resets the lock, stops the hover timer, clears the selection and cancels any
		/// preview, so listeners always see the preview end.
		/// </summary>
		protected override void DestroyDropdownList(GameObject dropdownList)
		{
			base.DestroyDropdownList(dropdownList);
			isLock = false;
			StopCheckUnlockPreview();
			EventSystem.current.SetSelectedGameObject(null);
			OnCancelPreview();
		}

		/// <summary>
		/// Only a toggle turning on matters, and events in the frame of a real value change are
		/// skipped. If the value still equals the value at open time, the user picked the current
		/// item: the preview is cancelled and the non-value event fires once, because the loop
		/// breaks.
		/// </summary>
		void OnToggleItemValueChanged(bool isOn)
		{
			if (!isOn)
				return;

			if (ValueChangeFrameCount == Time.frameCount)
			{
				return;
			}
			
			Toggle[] toggles = GetComponentsInChildren<Toggle>();

			if (toggles != null)
			{
				for (int i = 0; i < toggles.Length; i++)
				{
					if (toggles[i].isOn == isOn)
					{
						if (lastValue == value)
						{
							OnCancelPreview();
							OnNonValueChange(value);
							break;
						}
					}
				}
			}
		}

		protected virtual void OnNonValueChange(int value)
		{
			if (NonValueChangedAction != null)
				NonValueChangedAction.Invoke(value);
		}

		/// <summary>
		/// Starting highlightIndex at the current value makes the first timed unlock preview the
		/// selected item, unless a hover has changed it.
		/// </summary>
		protected override GameObject CreateDropdownList(GameObject template)
        {
			highlightIndex = value;
			GameObject DropdownList = base.CreateDropdownList(template);
			
			// After 0.15 seconds the list's CanvasGroup is set fully opaque, whatever alpha the
			// base fade-in has reached.
			Task.CreateTask(WaitforSetAlpha(), true);

			isLock = false;
			_mouseExitDropdown = false;
			
			PointerEnterEventListener.Get(DropdownList).AddListener(OnMouseEnterDropdownList);
			PointerExitEventListener.Get(DropdownList).AddListener(OnMouseExitDropdownList);

			return DropdownList;
		}
		private IEnumerator WaitforSetAlpha()
		{
			yield return new WaitForSeconds(0.15f);

			// Looks up the list by the name the base Dropdown gives its clone. If the list is
			// already closed, nothing happens.
			Transform transDropdown = transform.Find("Dropdown List");
			if (transDropdown != null)
			{
				CanvasGroup cg = transDropdown.GetComponent<CanvasGroup>();
				if (cg != null)
					cg.alpha = 1;
			}
		}
		/// <summary>
		/// Only left clicks open the list; right and middle clicks are ignored.
		/// </summary>
		public override void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left)
			{
				base.OnPointerClick(eventData);
			}
		}

		/// <summary>
		/// Selecting the dropdown also closes any open list.
		/// </summary>
		public override void Select ()
		{
			base.Select();
			
			Transform t = transform.Find ("Dropdown List");
			if(t != null )
			{
				DestroyDropdownList (t.gameObject);
			}
		}
        
        protected ScrollRect scrollRect = null;

        /// <summary>
        /// Forwards blocker scrolls to the list's ScrollRect, then applies the same unlock check as
        /// a scroll on the list itself.
        /// </summary>
        protected virtual void OnScrollBlocker(BaseEventData data)
		{
			if (scrollRect != null)
				scrollRect.OnScroll(data as PointerEventData);

			OnScrollRectValueChanged(data);
		}

		void OnScrollRectValueChanged(BaseEventData data)
 		{
		    // Scrolling unlocks preview only while it is locked, the pointer is inside the list
		    // and the content is larger than the viewport.
		    if (isLock && !_mouseExitDropdown && IsCanScroll())
			{
				UnlockPreview();
			}
		}

		private bool _mouseExitDropdown = false;

		protected virtual void OnMouseEnterDropdownList(PointerEventData data)
		{
			_mouseExitDropdown = false;
		}

		/// <summary>
		/// While locked, hover previews are held back until the hover timer, a scroll or keyboard
		/// navigation unlocks them.
		/// </summary>
		protected virtual void OnMouseExitDropdownList(PointerEventData data)
		{
			_mouseExitDropdown = true;
			LockPreview();
		}

		void OnMouseEnterItem(PointerEventData data)
		{
			// If the event has no selected object, the toggle is null and the index becomes -1,
			// which OnPreview ignores.
			OnMouseEnterItem(data, data.selectedObject?.GetComponent<Toggle>());
		}

		/// <summary>
		/// Each hover restarts a 0.5 second timer that unlocks preview and previews highlightIndex.
		/// The immediate OnPreview call does nothing while locked. Giving the toggle _colorBlock
		/// undoes the white tints set on exit.
		/// </summary>
		protected virtual void OnMouseEnterItem(PointerEventData data, Toggle toggle)
		{
			StopCheckUnlockPreview();
			_coroutineUnlockPreview = StartCoroutine(WaitUnlockPreview());
			highlightIndex = GetToggleIndex(toggle);
			OnPreview(highlightIndex);

			if (toggle != null)
				toggle.colors = _colorBlock;
		}

		void OnMouseExitItem(PointerEventData data)
		{
			OnMouseExitItem(data, data.selectedObject?.GetComponent<Toggle>());
		}

		/// <summary>
		/// Cancelling the timer here means a pass over an item shorter than 0.5 seconds never
		/// unlocks preview.
		/// </summary>
		protected virtual void OnMouseExitItem(PointerEventData data, Toggle toggle)
		{
			StopCheckUnlockPreview();
			OnCancelPreview();
			if (toggle != null)
			{
				ColorBlock cb = _colorBlock;
				cb.highlightedColor = cb.pressedColor = Color.white;
				toggle.colors = cb;
			}
		}

		/// <summary>
		/// The handle is cleared before unlocking so StopCheckUnlockPreview does not try to stop a
		/// finished coroutine.
		/// </summary>
		private IEnumerator WaitUnlockPreview()
		{
			yield return new WaitForSeconds(0.5f);
			_coroutineUnlockPreview = null;
			UnlockPreview();
			OnPreview(highlightIndex);
		}
		
		private Coroutine _coroutineUnlockPreview;
		protected void StopCheckUnlockPreview()
		{
			if (_coroutineUnlockPreview != null)
			{
				StopCoroutine(_coroutineUnlockPreview);
				_coroutineUnlockPreview = null;
			}
		}
		
		/// <summary>
		/// Also cancels the hover timer, so a pending unlock cannot undo this lock.
		/// </summary>
		public virtual void LockPreview()
		{
			isLock = true;

			StopCheckUnlockPreview();
		}

		public virtual void UnlockPreview()
		{
			isLock = false;
		}

		/// <summary>
		/// Keyboard navigation overrides the lock and previews at once.
		/// </summary>
		protected virtual void OnNavigationEnter(Toggle toggle)
		{
			if (isLock)
				UnlockPreview();

			highlightIndex = GetToggleIndex(toggle);
			OnPreview(highlightIndex);
		}

		protected virtual void OnNavigationExit(Toggle toggle)
		{
			OnCancelPreview();
		}

		/// <summary>
		/// Example: hovering item 2 while item 1 is previewed fires a cancel for 1 and then a
		/// preview for 2. Hovering item 2 again fires nothing.
		/// </summary>
		protected virtual void OnPreview(int index)
		{
			if (isLock)
				return;

			if (index < 0 || index == _previewIndex)
				return;

			OnCancelPreview();
			_previewIndex = index;
			onPreview?.Invoke(index);
		}

		/// <summary>
		/// _previewIndex is cleared before invoking, so a listener that calls back in sees no
		/// active preview.
		/// </summary>
		protected virtual void OnCancelPreview()
		{
			if (_previewIndex < 0)
				return;

			int preview = _previewIndex;
			_previewIndex = -1;
			onCancelPreview?.Invoke(preview);
		}

		/// <summary>
		/// When both axes are enabled, only the vertical one is checked.
		/// </summary>
		private bool IsCanScroll()
		{
			if (scrollRect != null && scrollRect.viewport != null && scrollRect.content != null)
			{
				if (scrollRect.vertical)
				{
					if (scrollRect.content.rect.height > scrollRect.viewport.rect.height)
						return true;
				}
				else if (scrollRect.horizontal)
				{
					if (scrollRect.content.rect.width > scrollRect.viewport.rect.width)
						return true;
				}
			}

			return false;
		}

		private Toggle GetFirstDropdownItem()
		{
			return GetComponentInChildren<Toggle>();
		}

		private Toggle GetLastDropdownItem()
		{
			Toggle[] toggles = GetComponentsInChildren<Toggle>();
			if (toggles != null && toggles.Length > 0)
				return toggles[toggles.Length - 1];

			return null;
		}

		/// <summary>
		/// Drops one from the sibling index: sibling 3 maps to 2 and sibling 1 to 0, while sibling
		/// 0 stays 0. A null toggle gives -1.
		/// </summary>
		private int GetToggleIndex(Toggle toggle)
		{
			if (toggle != null)
			{
				int index = toggle.transform.GetSiblingIndex();

				if (index >= 1)
					--index;

				return index;
			}

			return -1;
		}

		/// <summary>
		/// Reacts only to single-key events when nothing is selected. Up selects the last item and
		/// Down the first, then SelectCurrentObj runs their select handlers.
		/// </summary>
		private void OnKeyboardEventListener(KeyboardManager.ResonseInfo eventinfo)
 		{
			if (eventinfo != null && eventinfo.keys.Count == 1)
			{
				if (eventinfo.keys.Contains(KeyCode.UpArrow))
				{
					if (EventSystem.current.currentSelectedGameObject == null)
					{
						Toggle toggle = GetLastDropdownItem();
						if (toggle != null)
						{
							EventSystem.current.SetSelectedGameObject(toggle.gameObject);
							SelectCurrentObj();
						}
					}
				}
				else if (eventinfo.keys.Contains(KeyCode.DownArrow))
				{
					if (EventSystem.current.currentSelectedGameObject == null)
					{
						Toggle toggle = GetFirstDropdownItem();
						if (toggle != null)
						{
							EventSystem.current.SetSelectedGameObject(toggle.gameObject);
							SelectCurrentObj();
						}
					}
				}
			}
		}

		private void SelectCurrentObj()
		{
			GameObject o = EventSystem.current.currentSelectedGameObject;
			if (o != null)
			{
				// Calls OnSelect on every component that handles selection. For a DropdownToggle
				// it also raises the navigation event, which CreateBlocker wired to
				// OnNavigationEnter, so the item is previewed.
				Component[] coms = o.GetComponents<Component>();
				for (int i = 0; i < coms.Length; i++)
				{
					if (coms[i] is ISelectHandler)
					{
						BaseEventData data = new BaseEventData(EventSystem.current);
						(coms[i] as ISelectHandler).OnSelect(data);

						if (coms[i] is DropdownToggle)
						{
							(coms[i] as DropdownToggle).onNavigationEnter?.Invoke(coms[i] as DropdownToggle);
						}
					}
				}
			}
		}

 		private ColorBlock _colorBlock;
 		private Task _task;
		/// <summary>
		/// Waits until the end of the frame, then gives the toggle the saved colors with white
		/// highlighted and pressed tints.
		/// </summary>
		private IEnumerator SetToggle(Toggle tog)
		{
			yield return new WaitForEndOfFrame();
			ColorBlock cb = _colorBlock;
			cb.highlightedColor = cb.pressedColor = Color.white;
			tog.colors = cb;
		}
	}

	/// <summary>
	/// A concrete int event type used for all of the dropdown's int events.
	/// </summary>
	public class UnityEventInt : UnityEvent<int>
	{
	}
}

/*
 * Three Unity UI pieces for notes. NotePanelView keeps the note panel inside the screen after a
 * resolution change, but skips the first dimension callback after a switch into the Edit state.
 * DlgPopupWindowView is a confirm dialog: it finds its controls and sets localized text in
 * OnEnter, stores the info string given to ShowCurWindow or ShowAllWindow, and passes that string
 * to OnConfirmEvent. NoteMenuListener places a menu to the right of DependTrans each time it is
 * enabled, and calls NoteManager.RefreshMenu when a mouse event lands outside the menu. The
 * popup's Show methods only toggle text after OnEnter has filled the fields they check.
 */
using SylaTec;
using static PriviZo.InputEvent.MouseManager;
using PriviZo.Statistic;
using UnityEngine;
using UnityEngine.UI;
namespace EltaTix
{
	[UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgnoteview.ab")]
	public class NotePanelView : DlgModelBase
	{
		/// <summary>
		/// Screen size at the last adjustment. It is set in OnEnter, so the panel is only resized
		/// once the size really differs.
		/// </summary>
		private Vector2 _lastScreen = Vector2.zero;
		private bool _isEdit = false;
		protected override void OnEnter()
		{
			base.OnEnter();
			_lastScreen = new Vector2(Screen.width, Screen.height);
			PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;
		}
		protected override void OnExit()
		{
			base.OnExit();
			PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
		}
		private void OnRectTransformDimensionsChange()
		{
			// While skipping, _lastScreen is left unchanged, so the next callback still compares
			// against the older size. The flag is cleared at the end either way, so only one
			// callback is skipped.
			if (!_isEdit)
			{
				Vector2 curScreen = new Vector2(Screen.width, Screen.height);
				if (!(curScreen == _lastScreen))
				{
					RectTransform root = NoteModel.NotePanel.Root;
					if (root != null && root.gameObject.activeSelf)
					{
						// The size is shrunk first, so the clamp that follows uses the reduced
						// rect.
						SetNoteSizeDelta(root, curScreen);
						SetNotePosition(root);
					}
					_lastScreen = curScreen;
				}
			}
			_isEdit = false;
		}
		private void SetNotePosition(RectTransform rectObj)
		{
			Vector3 localPosition = rectObj.localPosition;
			// Keeps rect.min at or above 0 and rect.max within the screen. For example, with rect
			// min (-100,-50), max (100,50) and a 1920x1080 screen, x is held in [100, 1820] and y
			// in [50, 1030].
			Vector3 minLimit = Vector2.zero - rectObj.rect.min;
			Vector3 maxLimit = new Vector2(Screen.width, Screen.height) - rectObj.rect.max;
			localPosition.x = Mathf.Clamp(rectObj.localPosition.x, minLimit.x, maxLimit.x);
			// The top limit drops by 60 scaled units, leaving a strip free at the top; with
			// ScaleRatio 1 the y range above becomes [50, 970].
			localPosition.y = Mathf.Clamp(rectObj.localPosition.y, minLimit.y, maxLimit.y - 60f * ScreenResolutionHelper.ScaleRatio);
			rectObj.localPosition = localPosition;
		}
		/// <summary>
		/// Shrinks sizeDelta by however much the rect exceeds the screen. Height overflow also adds
		/// the 60-unit margin: height 1200 on a 1080 screen with ScaleRatio 1 removes 180.
		/// </summary>
		private void SetNoteSizeDelta(RectTransform rectObj, Vector2 curScreen)
		{
			float widthOverflow = 0f;
			float heightOverflow = 0f;
			if (rectObj.rect.width > curScreen.x)
			{
				widthOverflow = rectObj.rect.width - curScreen.x;
			}
			if (rectObj.rect.height > curScreen.y)
			{
				heightOverflow = rectObj.rect.height - curScreen.y + 60f * ScreenResolutionHelper.ScaleRatio;
			}
			Vector2 overflow = new Vector2(widthOverflow, heightOverflow);
			rectObj.sizeDelta -= overflow;
		}
		/// <summary>
		/// Only the Edit state sets the flag; other states leave it as it is.
		/// </summary>
		private void OnStateTransition(object sender, StateTransitionEventArgs e)
		{
			if (e.CurState == FSMStateEnum.Edit)
			{
				_isEdit = true;
			}
		}
	}
	[UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgpopupwindow.ab")]
	public class DlgPopupWindowView : DlgModelBase
	{
		/// <summary>
		/// Key passed to OnConfirmEvent, and compared with "DelCur" on cancel to pick the
		/// statistics event.
		/// </summary>
		private string _info = string.Empty;
		private Text _textTitle;
		private Button _btnClose;
		private Text _textDelCur;
		private Text _textDelAll;
		private Button _btnConfirm;
		private Text _confirmText;
		private Button _btnCancel;
		private Text _cancelText;
		public event System.Action<string> OnConfirmEvent;
		protected override void OnEnter()
		{
			base.OnEnter();
			Transform panel = base.transform.Find("Panel");
			// Both components are added only when the panel has neither of them.
			if (panel != null && panel.GetComponent<FormBounce>() == null && panel.GetComponent<CanvasGroup>() == null)
			{
				panel.gameObject.AddComponent<FormBounce>();
				panel.gameObject.AddComponent<CanvasGroup>();
			}
			if (base.transform.GetComponent<FormBounce>() == null)
			{
				base.gameObject.AddComponent<FormBounce>();
			}
			_textTitle = panel.Find("WindowUp/TxtTitle").GetComponent<Text>();
			_btnClose = base.transform.Find("Panel/WindowUp/BtnClose").GetComponent<Button>();
			// Removing the listener before adding it keeps repeated OnEnter calls from stacking
			// handlers.
			_btnClose.onClick.RemoveListener(CloseWindow);
			_btnClose.onClick.AddListener(CloseWindow);
			_textDelCur = base.transform.Find("Panel/WindowDown/TxtDeleteCur").GetComponent<Text>();
			_textDelAll = base.transform.Find("Panel/WindowDown/TxtDeleteAll").GetComponent<Text>();
			_btnConfirm = base.transform.Find("Panel/WindowDown/BtnConfirm").GetComponent<Button>();
			_confirmText = _btnConfirm.GetComponentInChildren<Text>();
			_btnConfirm.onClick.RemoveListener(OnBtnConfirmClick);
			_btnConfirm.onClick.AddListener(OnBtnConfirmClick);
			_btnCancel = base.transform.Find("Panel/WindowDown/BtnCancel").GetComponent<Button>();
			_cancelText = _btnCancel.GetComponentInChildren<Text>();
			_btnCancel.onClick.RemoveListener(CloseWindow);
			_btnCancel.onClick.AddListener(CloseWindow);
			SetLanguage();
		}
		protected override void OnExit()
		{
			base.OnExit();
		}
		public void ShowCurWindow(string info)
		{
			_info = info;
			if (_textDelAll != null && _textDelCur != null)
			{
				_textDelCur.gameObject.SetActive(value: true);
				_textDelAll.gameObject.SetActive(value: false);
			}
		}
		public void ShowAllWindow(string info)
		{
			_info = info;
			if (_textDelAll != null && _textDelCur != null)
			{
				_textDelAll.gameObject.SetActive(value: true);
				_textDelCur.gameObject.SetActive(value: false);
			}
		}
		/// <summary>
		/// With an empty _info, a click does nothing and the dialog stays open.
		/// </summary>
		private void OnBtnConfirmClick()
		{
			if (!string.IsNullOrEmpty(_info))
			{
				this.OnConfirmEvent?.Invoke(_info);
				CloseSelf();
			}
		}
		private void CloseWindow()
		{
			CloseSelf();
			// The dialog is closed before logging. Any value other than "DelCur", including empty,
			// is logged as a delete-all cancel.
			if (_info == "DelCur")
			{
				StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareBottomFunction_Note_DeleteNote_Cancel]);
			}
			else
			{
				StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.SoftwareBottomFunction_Note_DeleteAllNote_Cancel]);
			}
		}
		private void CloseSelf()
		{
			UIManager.Instance.Close(this);
		}
		protected override void SetLanguage()
		{
			base.SetLanguage();
			_textDelCur.text = MultiLanguageDef.Note_DeleteCurTip;
			_textDelAll.text = MultiLanguageDef.Note_DeleteAllTip;
			_confirmText.text = MultiLanguageDef.Common_Confirm;
			_cancelText.text = MultiLanguageDef.Common_Cancel;
			_textTitle.text = MultiLanguageDef.COMMON_NOTIFY;
		}
	}
	public class NoteMenuListener : DlgFocusable
	{
		private RectTransform _dependTrans;
		private bool _isAutoClose;
		public RectTransform DependTrans
		{
			get
			{
				return _dependTrans;
			}
			set
			{
				_dependTrans = value;
			}
		}
		protected override void OnEnable()
		{
			base.OnEnable();
			if (_dependTrans != null)
			{
				RectTransform rectTrans = base.gameObject.GetComponent<RectTransform>();
				if (rectTrans != null)
				{
					Vector2 anchoredPosition = rectTrans.anchoredPosition;
					Vector2 sizeDelta = _dependTrans.sizeDelta;
					// The menu's x becomes the depend rect's x plus its width, and y is kept. For
					// example, x 40 and width 120 give 160.
					anchoredPosition.x = _dependTrans.anchoredPosition.x + sizeDelta.x;
					rectTrans.anchoredPosition = anchoredPosition;
				}
				else
				{
					Debug.LogWarning(" ## Uni Output ## cls:NoteMenuListener func:OnEnter info: not set Depend Transform ");
				}
			}
			_isAutoClose = true;
		}
		protected override void OnMouseEvent(ResonseInfo eventinfo)
		{
			if (_isAutoClose && base.gameObject.activeSelf)
			{
				AutoCloseSelf(eventinfo);
			}
		}
		/// <summary>
		/// A null target closes the menu. A target whose parent has NoteTogListener, or that has no
		/// parent, leaves it open. Any other target closes it unless it lies under this menu.
		/// </summary>
		private void AutoCloseSelf(ResonseInfo eventinfo)
		{
			bool shouldClose = false;
			if (eventinfo.objTarget == null)
			{
				shouldClose = true;
			}
			else
			{
				Transform parent = eventinfo.objTarget.transform.parent;
				if (parent != null)
				{
					if (parent.GetComponent<NoteTogListener>() != null)
					{
						shouldClose = false;
					}
					else
					{
						shouldClose = !eventinfo.objTarget.transform.IsChildOf(base.transform);
					}
				}
			}
			if (shouldClose)
			{
				// The close itself is done by NoteManager.RefreshMenu, not here.
				NoteManager.Instance.RefreshMenu();
			}
		}
	}
}

/*
 * DlgTextReplacer is a find-and-replace dialog that implements ResReplacer.ITextReplacerView and
 * can be dragged by its title bar. OnEnter finds the child controls by path and wires buttons and
 * the search field to private handlers, which only raise public events for whatever drives the
 * view. Its properties read and write the field text and button interactable state, returning
 * empty or false before OnEnter binds the controls. The pointer handlers move the root in
 * MainCanvas space, and the dialog closes itself when the PPT state becomes Play.
 */
using System;
using GalroRo;
using SylaTec;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace EltaTix
{
	[UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgtextreplacer.ab")]
	public class DlgTextReplacer : DlgModelBase,ResReplacer.ITextReplacerView,IPointerDownHandler,IDragHandler,IPointerUpHandler
	{
		//标题栏拖拽事件偏移量
		private Vector2 _dragOffset = Vector2.zero;

		//拖拽标记
		private bool _dragFlag = false;
		
		//UIRoot
		private RectTransform _root;

		/// <summary>
		/// Null until OnEnter binds them, which is why every property checks for null.
		/// </summary>
		private GameObject _pnlTitleBar;
		private Button _btnClose;
		private InputField _inputSearch;
		private InputField _inputReplacer;
		private Button _btnSearchNext;
		private Button _btnCloseBottom;
		private Button _btnReplace;
		private Button _btnReplaceAll;
		
	     //画布Rect
	     private RectTransform _canvasRect;
		
		//搜索内容
		public string SearchContent
		{
			get
			{
				// Empty string until the search field is bound.
				string result = string.Empty;
				if (_inputSearch != null)
				{
					result = _inputSearch.text;
				}

				return result;
			}
			
			set
			{
				if (_inputSearch != null)
				{
					_inputSearch.text = value;
				}
			}
		}
		
		//替换内容
		public string ReplaceContent
		{
			get
			{
				string result = string.Empty;
				if (_inputReplacer != null)
				{
					result = _inputReplacer.text;
				}

				return result;
			}
			
			set
			{
				if (_inputReplacer != null)
				{
					_inputReplacer.text = value;
				}
			}
		}
		
		//搜索框按钮状态
		public bool SearchButtonEnabled
		{
			get
			{
				// Reports false, not interactable, before the button is bound.
				bool result = false;
				if (_btnSearchNext != null)
				{
					result = _btnSearchNext.interactable;
				}

				return result;
			}
			
			set
			{
				if (_btnSearchNext != null)
				{
					_btnSearchNext.interactable = value;
				}
			}
		}
		
		//全部替换按钮状态
		public bool ReplaceAllButtonEnabled
		{
			get
			{
				bool result = false;
				if (_btnReplaceAll != null)
				{
					result = _btnReplaceAll.interactable;
				}

				return result;
			}
			
			set
			{
				if (_btnReplaceAll != null)
				{
					_btnReplaceAll.interactable = value;
				}
			}
		}
		
		//替换按钮状态
		public bool ReplaceButtonEnabled
		{
			get
			{
				bool result = false;
				if (_btnReplace != null)
				{
					result = _btnReplace.interactable;
				}

				return result;
			}
			
			set
			{
				if (_btnReplace != null)
				{
					_btnReplace.interactable = value;
				}
			}
		}

		//替换全部回调
		public event Action OnReplaceAllButtonClickEvent;
		
		//替换回调
		public event Action OnReplaceButtonClickEvent;
		
		//关闭回调
		public event Action OnCloseButtonClickEvent;
		
		//搜索回调
		public event Action OnSearchButtonClickEvent;
		
		//搜索输入框值变化回调
		public event Action<string> OnSearchValueChangedEvent;

		protected override void OnEnter()
		{
			base.OnEnter();

			_root = transform as RectTransform;
			// Paths are relative to the dialog root and must match the prefab's hierarchy.
			_pnlTitleBar = _root.Find("PnlTitleBar").gameObject;
			_btnClose = _root.Find("PnlTitleBar/BtnClose").GetComponent<Button>();
			_inputSearch = _root.Find("PnlContent/PnlSearchContent/InputSearch").GetComponent<InputField>();
			_inputReplacer = _root.Find("PnlContent/PnlReplacer/InputReplacer").GetComponent<InputField>();
			_btnSearchNext =  _root.Find("PnlContent/PnlButton/BtnSearchNext").GetComponent<Button>();
			_btnCloseBottom =  _root.Find("PnlContent/PnlButton/BtnClose").GetComponent<Button>();
			_btnReplace = _root.Find("PnlContent/PnlButton/BtnReplace").GetComponent<Button>();
			_btnReplaceAll = _root.Find("PnlContent/PnlButton/BtnReplaceAll").GetComponent<Button>();

			// The MainCanvas rect is the reference space for turning pointer positions into
			// anchoredPosition values while dragging.
			_canvasRect = GameObject.FindGameObjectWithTag("MainCanvas").GetComponent<RectTransform>();

			// The title-bar and bottom close buttons both end up raising OnCloseButtonClickEvent.
			_btnClose.onClick.AddListener(OnCloseButtonClick);
			_btnSearchNext.onClick.AddListener(OnSearchNextButtonClick);
			_btnCloseBottom.onClick.AddListener(OnCloseBottomButtonClick);
			_btnReplace.onClick.AddListener(OnReplaceButtonClick);
			_btnReplaceAll.onClick.AddListener(OnReplaceAllButtonClick);
			// Forwards every edit of the search text, not just submitted values.
			_inputSearch.onValueChanged.AddListener(OnSearchInputChanged);

			transform.AddComponent<UITitleDrag>();
			// UITitleDrag is given the title bar as its handle.
			transform.GetComponent<UITitleDrag>()._titleDrag = _pnlTitleBar;
				
			// Subscribed here and removed in OnExit; the two must stay paired, or a closed dialog
			// would keep receiving state changes.
			PPTStateManager.Instance.OnStateTransitionChanged += Instance_OnStateTransitionChanged;
		}

		protected override void OnExit()
		{
			base.OnExit();
			PPTStateManager.Instance.OnStateTransitionChanged -= Instance_OnStateTransitionChanged;
		}
		
		private void Instance_OnStateTransitionChanged(object sender, StateTransitionEventArgs 
                e)
        {
	        // Only a switch to Play closes the dialog; Edit and None leave it open.
	        switch (e.CurState)
	        {
		        /// <summary>
		        /// 经典编辑
		        /// </summary>
		        case FSMStateEnum.Edit:
			        break;
		        /// <summary>
		        /// 客户端演示
		        /// </summary>
		        case FSMStateEnum.Play:
			        //关闭窗口
			        UIManager.Instance.Close(this);
			        break;
		        /// <summary>
		        /// 在线演示
		        /// </summary>
		        case FSMStateEnum.None:
			        break;
	        }
	        
        }

		

		private void OnReplaceAllButtonClick()
		{
			if (OnReplaceAllButtonClickEvent != null)
			{
				OnReplaceAllButtonClickEvent();
			}
		}
		
		private void OnReplaceButtonClick()
		{
			if (OnReplaceButtonClickEvent != null)
			{
				OnReplaceButtonClickEvent();
			}
		}
		
		private void OnCloseBottomButtonClick()
		{
			if (OnCloseButtonClickEvent != null)
			{
				OnCloseButtonClickEvent();
			}
		}
	
		private void OnSearchNextButtonClick()
		{
			if (OnSearchButtonClickEvent != null)
			{
				OnSearchButtonClickEvent();
			}
		}

		private void OnCloseButtonClick()
		{
			if (OnCloseButtonClickEvent != null)
			{
				OnCloseButtonClickEvent();
			}
		}
		
		private void OnSearchInputChanged(string content)
		{
			if (OnSearchValueChangedEvent != null)
			{
				OnSearchValueChangedEvent(content);
			}
		}
		
		public void OnPointerDown(PointerEventData eventData)
		{
			if (eventData == null)
			{
				return;
			}
			
			// A drag starts only when the raycast hit is the title-bar object itself, not one of
			// its children such as its close button.
			if (eventData.pointerCurrentRaycast.gameObject == _pnlTitleBar)
			{
				_dragFlag = true;
				var screenPos = eventData.position;
				if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_canvasRect, screenPos, CameraManager.UICamera, out Vector2 uiPos))
				{
					// Offset = window position minus pointer position in canvas space. For
					// example, window (100,50) and pointer (120,40) give (-20,10); moving the
					// pointer to (220,40) then puts the window at (200,50), so the grab point
					// stays under the cursor.
					_dragOffset = _root.anchoredPosition - uiPos;
				}
			}
		}

		public void OnDrag(PointerEventData eventData)
		{
			// Ignores drags that did not start on the title bar.
			if (!_dragFlag)
			{
				return;
			}

			var screenPos = eventData.position;
			if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_canvasRect, screenPos, CameraManager.UICamera, out Vector2 uiPos))
			{
			    //设置位置
			    _root.anchoredPosition = _dragOffset + uiPos;
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			// Any release ends the drag and clears the offset.
			_dragFlag = false;
			_dragOffset = Vector2.zero;
		}
		
		public void Close()
		{
			// Goes through UIManager, as the Play-state handler does.
			UIManager.Instance.Close(this);
		}

	}

}

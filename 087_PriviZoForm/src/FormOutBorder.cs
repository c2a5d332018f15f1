/*
 * Draws eight thin control handles, four sides and four corners, around a form's model and routes
 * pointer input on them into the form. Assigning Form creates an empty handle dictionary, so Form
 * must be set before InitOutBoder, and InitOutBoder must run before ShowOutBoder, UpdateOutBoder
 * or InvertY, which look up every handle by its enum key. InitOutBoder places all handles under
 * one child Canvas of the model and wires their OutBorderListener callbacks to the handlers in
 * this class. Those handlers pass press, release and drag events to the FormMouseEventHandler on
 * the model and switch that handler on only while it is needed. UpdateOutBoder sizes and places
 * the handles from the model's BoxCollider.
 */
namespace PriviZo.Form
{
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;

	using PriviZo.Form.Drag;
	using PriviZo.Form.Events;

	/// <summary>
	/// 表格外围边界.
	/// </summary>
	public class FormOutBorder : MonoBehaviour
	{
		/// <summary>
		/// 边界控制点类型.
		/// </summary>
		public enum eOutBoderType
		{
			/// <summary>
			/// Zero marks no handle; values 1 to 8 go clockwise from the upper-left corner.
			/// </summary>
			eOutBoderNone			= 0,
			eOutUpperLeftBoder 		= 1,			// 左上
			eOutUpperMiddleBoder	= 2,			// 上
			eOutUpperRightBoder		= 3,			// 右上	
			eOutMiddleRightBoder	= 4,			// 右
			eOutLowerRightBoder		= 5,			// 右下
			eOutLowerMiddleBoder	= 6,			// 下
			eOutLowerLeftBoder		= 7,			// 左下
			eOutMiddleLeftBoder 	= 8,			// 左
		};
		/// <summary>
		/// Updated by ShowOutBoder, so it tracks the last visibility that was requested.
		/// </summary>
		private bool _isShowBorder 					= false;
		private bool _hasColliderInitiated 			= false;
		/// <summary>
		/// True from the start of a handle drag until its end; while it is true, the click handlers
		/// leave the selection alone.
		/// </summary>
		private bool _isDragging                    = false;

		public Canvas myCanvas;

		private ItemFormComp _form;
		private Dictionary<eOutBoderType, GameObject> _outBoderObjDict;

		/// <summary>
		/// Width and height of the full border band in local units; UpdateOutBoder makes each
		/// handle half this thick (8) and offsets it a quarter (4) in from the collider edge.
		/// </summary>
		private readonly Vector2 _formBoder 		= new Vector2(16, 16);
		private GameObject _objLR, _objLM, _objLL;
		private GameObject _objML;
		private GameObject _objUL, _objUM, _objUR;
		private GameObject _objMR;

		/// <summary>
		/// Set true on press or drag start and false on release or drag end, so it is true only
		/// while a handle interaction is in progress.
		/// </summary>
		private bool _isPosInBorder					= false;	//The boolean value is true when pointer is in border

		public ItemFormComp Form
		{
			get { return _form; }
			// A new, empty dictionary is created on every assignment, so handles built for an
			// earlier form are no longer tracked and InitOutBoder has to run again.
			set
			{
				_form = value;
				_outBoderObjDict = new Dictionary<eOutBoderType, GameObject>();
			}
		}

		public bool IsShowBorder
		{
			get{ return _isShowBorder;}
			set{_isShowBorder = value;}
		}
		public Vector2 FormBoder
		{
			get { return _formBoder;}
		}
		public bool HasColliderInitiated
		{
			get { return _hasColliderInitiated; }
			set{_hasColliderInitiated = value;}
		}

		public bool IsPosInBorder
		{
			get{ return _isPosInBorder;}
			set{ _isPosInBorder = value;}
		}

		#region 边界事件触发
		private void OnClickUpperLeftBoder(PointerEventData eventData)
		{
		}

		/// <summary>
		/// 点击上边界
		/// </summary>
		public void OnClickUpperMiddleBoder(PointerEventData eventData)
		{
			if (_isDragging)
			{
				
			}
			else
			{
				// The mouse handler is taken from the currently selected form, while the cleared
				// selection below is written to this border's own form.
				ItemFormComp form = FormDisplayManager.Instance.CurrentSelect;
				if (form != null)
				{
					FormItemDrag.SelectedItemCellData cellData = new FormItemDrag.SelectedItemCellData();
					cellData.isRightBtnDown = false;
					cellData.isSelected = false;
					// Row and column -1 together with isSelected false make an empty cell
					// selection.
					cellData.startRow = -1;
					cellData.startCol = -1;
					cellData.endRow = -1;
					cellData.endCol = -1;
					_form.FormItemDrag.SetSelectedCellData(cellData);
					FormDisplayManager.Instance.ShowAllFormItemMask(false);
					FormMouseEventHandler mouseEventHandler = form.TransModel.gameObject.GetComponent<FormMouseEventHandler>();
					if (mouseEventHandler != null)
					{
						// Switching the handler off stops it from reacting to pointer events that
						// were not passed on through this border.
						mouseEventHandler.enabled = false;
					}				
				}
			}
		}
		/// <summary>
		/// 点击右上边界
		/// </summary>
		private void OnClickUpperRightBoder(PointerEventData eventData)
		{
		}

		/// <summary>
		/// 点击右下边界
		/// </summary>
		private void OnClickLowerRightBoder(PointerEventData eventData)
		{
		}

		/// <summary>
		/// 点击左下边界
		/// </summary>
		public void OnClickLowerLeftBoder(PointerEventData eventData)
		{

		}

		/// <summary>
		/// 点击左边界
		/// </summary>
		public void OnClickMiddleLeftBoder(PointerEventData eventData)
		{
			// Uses the same steps as the upper-middle click: it runs only when no drag is active
			// and a form is selected.
			if (_isDragging)
			{
				
			}
			else
			{
				ItemFormComp form = FormDisplayManager.Instance.CurrentSelect;
				if (form != null)
				{
					FormItemDrag.SelectedItemCellData cellData = new FormItemDrag.SelectedItemCellData();
					cellData.isRightBtnDown = false;
					cellData.isSelected = false;
					cellData.startRow = -1;
					cellData.startCol = -1;
					cellData.endRow = -1;
					cellData.endCol = -1;
					_form.FormItemDrag.SetSelectedCellData(cellData);
					FormDisplayManager.Instance.ShowAllFormItemMask(false);
					FormMouseEventHandler mouseEventHandler = form.TransModel.gameObject.GetComponent<FormMouseEventHandler>();
					if (mouseEventHandler != null)
					{
						mouseEventHandler.enabled = false;
					}				
				}
			}
		}

		#region Drag
		/// <summary>
		/// The handler is switched on here and stays on for OnDragBoder; only OnEndDragBoder
		/// switches it off again.
		/// </summary>
		public void OnBeginDragBoder(GameObject obj, PointerEventData eventData)
		{
			IsPosInBorder = true;
			_isDragging = true;
			FormMouseEventHandler mouseEventHandler = _form.TransModel.gameObject.GetComponent<FormMouseEventHandler>();
			if (mouseEventHandler != null)
			{
				mouseEventHandler.enabled = true;
				mouseEventHandler.OnBeginDragPrecisely(eventData);
			}
		}
		
		public void OnDragBoder(GameObject obj, PointerEventData eventData)
		{
			// Set again on every drag step so the flag holds even if a drag arrives without a
			// begin event.
			_isDragging = true;
			FormMouseEventHandler mouseEventHandler = _form.TransModel.gameObject.GetComponent<FormMouseEventHandler>();
			if (mouseEventHandler != null)
			{
				mouseEventHandler.OnDragPrecisely(eventData);
			}
		}

		public void OnEndDragBoder(GameObject obj, PointerEventData eventData)
		{
			_isDragging = false;
			MouseEventHandler mouseEventHandler = _form.TransModel.gameObject.GetComponent<FormMouseEventHandler>();
			if (mouseEventHandler != null)
			{
				// The end event goes to the handler first, then it is switched off and the gizmo
				// is re-enabled, but only when the handler exists.
				mouseEventHandler.OnEndDragPrecisely(eventData);
				mouseEventHandler.enabled = false;
				FormEventManager.Instance.InvokeEnableGizmoEvent(true);
			}
			IsPosInBorder = false;
		}
		#endregion
		
		public void OnPointerDownBoder(GameObject obj, PointerEventData eventData)
		{
			FormItemDrag.SelectedItemCellData cellData = new FormItemDrag.SelectedItemCellData();
			// Records whether the right button started the press, while clearing any cell
			// selection.
			cellData.isRightBtnDown = (eventData.button == PointerEventData.InputButton.Right);
			cellData.isSelected = false;
			cellData.startRow = -1;
			cellData.startCol = -1;
			cellData.endRow = -1;
			cellData.endCol = -1;
			_form.FormItemDrag.SetSelectedCellData(cellData);
			FormDisplayManager.Instance.ShowFormSelectBehaviour(_form);
			MouseEventHandler mouseEventHandler = _form.TransModel.gameObject.GetComponent<FormMouseEventHandler>();
			if (mouseEventHandler != null)
			{
				// The handler is on only for this one forwarded call; if a drag follows,
				// OnBeginDragBoder switches it on again.
				mouseEventHandler.enabled = true;
				mouseEventHandler.OnPointerDownPrecisely(eventData);
				mouseEventHandler.enabled = false;
			}
			IsPosInBorder = true;
		}
		

		public void OnPointerUpBoder(GameObject obj, PointerEventData eventData)
		{
			// Uses the same on, forward, off pattern as OnPointerDownBoder, so the handler is left
			// disabled.
			MouseEventHandler mouseEventHandler = _form.TransModel.gameObject.GetComponent<FormMouseEventHandler>();
			if (mouseEventHandler != null)
			{
				mouseEventHandler.enabled = true;
				mouseEventHandler.OnPointerUpPrecisely(eventData);
				mouseEventHandler.enabled = false;
			}
			IsPosInBorder = false;
		}
		
		public void OnPointerEnterBoder(PointerEventData eventData)
		{
			// Enter and exit are ignored until a form has been assigned.
			if (_form != null)
			{
				_form.OnEnterBorder(eventData);
			}

		}
		
		public void OnPointerExitBoder(PointerEventData eventData)
		{
			if (_form != null)
			{
				_form.OnExitBorder(eventData);
			}
		}

		#endregion
		
		/// <summary>
		/// 初始化边界控制点.
		/// </summary>
		/// <param name="type"></param>
		/// <param name="obj"></param>
		/// <param name="name"></param>
		public void InitOutBoderObj(eOutBoderType type, GameObject obj, string name, 
		                            OutBorderListener.VoidDelegate clickFunc,
		                            OutBorderListener.EventDataDelegate beginDragFunc,
		                            OutBorderListener.EventDataDelegate dragFunc,
		                            OutBorderListener.EventDataDelegate endDragFunc,
		                            OutBorderListener.EventDataDelegate pointerUpFunc,
		                            OutBorderListener.EventDataDelegate pointerDownFunc,
		                            OutBorderListener.VoidDelegate enterFunc,
		                            OutBorderListener.VoidDelegate exitFunc,
		                            GameObject parent)
		{
			obj.transform.SetParent(parent.transform);
			// Dictionary.Add throws if this type is already registered, so each handle type can be
			// set up only once per Form assignment.
			_outBoderObjDict.Add(type, obj);

			obj.name = name;
			obj.gameObject.layer = FormLayerID.LayerForm;
			// Only the callbacks that are supplied are set; a null argument leaves that listener
			// event as it was.
			if (clickFunc != null)
			{
				OutBorderListener.Get(obj).onClick = clickFunc;
			}
			if (beginDragFunc != null)
			{
				OutBorderListener.Get(obj).onBeginDrag = beginDragFunc;
			}
			if (dragFunc != null)
			{
				OutBorderListener.Get(obj).onDrag = dragFunc;
			}
			if (endDragFunc != null)
			{
				OutBorderListener.Get(obj).onEndDrag = endDragFunc;
			}
			if (pointerUpFunc != null)
			{
				OutBorderListener.Get(obj).onUp = pointerUpFunc;
			}
			if (pointerDownFunc != null)
			{
				OutBorderListener.Get(obj).onDown = pointerDownFunc;
			}
			if (enterFunc != null)
			{
				OutBorderListener.Get(obj).onEnter = enterFunc;
			}
			if (exitFunc != null)
			{
				OutBorderListener.Get(obj).onExit = exitFunc;
			}
			RectTransform rct = obj.AddComponent<RectTransform>();
			// The Image is a Graphic, so the canvas raycaster can hit the handle; obj.tag then
			// marks it as part of a form.
			Image img = obj.AddComponent<Image>();
            obj.tag = FormStrDef.TAG_FORM;
		}

		/// <summary>
		/// 初始化外围边界
		/// </summary>
		public void InitOutBoder()
		{
			// Zero position, no rotation and unit scale make this canvas share the model's local
			// space, so handle positions are in the same units as the model's collider.
			GameObject temspawObj = new GameObject();
			temspawObj.transform.SetParent(_form.TransModel);
			temspawObj.transform.localPosition = Vector3.zero;
			temspawObj.transform.localRotation = Quaternion.identity;
			temspawObj.transform.localScale = Vector3.one;
			
			myCanvas = temspawObj.AddComponent<Canvas>();
            // overrideSorting lets this canvas sort on its own instead of taking the sort order of
            // a parent canvas.
            myCanvas.overrideSorting = true;			
			temspawObj.AddComponent<CanvasPlugin.GraphicRaycasterEx>();

			_objUL = new GameObject();
			// Corner handles get click, press, release, enter and exit only; with no drag callbacks they
			// cannot start a resize.
			InitOutBoderObj(eOutBoderType.eOutUpperLeftBoder, _objUL, "_objUL",OnClickUpperLeftBoder,null,null,null,OnPointerUpBoder,
			                OnPointerDownBoder, OnPointerEnterBoder, OnPointerExitBoder,
			                temspawObj);
			_objUM = new GameObject();
			// Side handles get all three drag callbacks, so a drag on any side is passed on to the
			// model's mouse handler.
			InitOutBoderObj(eOutBoderType.eOutUpperMiddleBoder, _objUM, "_objUM",OnClickUpperMiddleBoder,
			                OnBeginDragBoder, OnDragBoder, OnEndDragBoder, OnPointerUpBoder,
			                OnPointerDownBoder, OnPointerEnterBoder, OnPointerExitBoder,
			                temspawObj);
			_objUR = new GameObject();
			InitOutBoderObj(eOutBoderType.eOutUpperRightBoder, _objUR, "_objUR",OnClickUpperRightBoder,null,null,null,OnPointerUpBoder,
			                OnPointerDownBoder, OnPointerEnterBoder, OnPointerExitBoder,
							temspawObj);
			_objMR = new GameObject();
			// The right side reuses the left-side click handler, and the lower side below reuses
			// the upper one; all of them clear the selection the same way.
			InitOutBoderObj(eOutBoderType.eOutMiddleRightBoder, _objMR, "_objMR",OnClickMiddleLeftBoder, 
			                OnBeginDragBoder, OnDragBoder, OnEndDragBoder, OnPointerUpBoder,
			                OnPointerDownBoder, OnPointerEnterBoder, OnPointerExitBoder,
							temspawObj);
			_objLR = new GameObject();
			InitOutBoderObj(eOutBoderType.eOutLowerRightBoder, _objLR, "_objLR",OnClickLowerRightBoder,null,null,null,OnPointerUpBoder,
			                OnPointerDownBoder, OnPointerEnterBoder, OnPointerExitBoder,
							temspawObj);
			_objLM = new GameObject();
            InitOutBoderObj(eOutBoderType.eOutLowerMiddleBoder, _objLM, "_objLM", OnClickUpperMiddleBoder,
			                OnBeginDragBoder, OnDragBoder, OnEndDragBoder, OnPointerUpBoder,
			                OnPointerDownBoder, OnPointerEnterBoder, OnPointerExitBoder,
							temspawObj);
			_objLL = new GameObject();
			InitOutBoderObj(eOutBoderType.eOutLowerLeftBoder, _objLL, "_objLL",OnClickLowerLeftBoder,null,null,null,OnPointerUpBoder,
			                OnPointerDownBoder, OnPointerEnterBoder, OnPointerExitBoder,
							temspawObj);
			_objML = new GameObject();
			InitOutBoderObj(eOutBoderType.eOutMiddleLeftBoder, _objML, "_objML",OnClickMiddleLeftBoder, 
			                OnBeginDragBoder, OnDragBoder, OnEndDragBoder, OnPointerUpBoder,
			                OnPointerDownBoder, OnPointerEnterBoder, OnPointerExitBoder,
							temspawObj);
			// The handles start hidden until ShowOutBoder(true) is called.
			ShowOutBoder(false);
		}

		/// <summary>
		/// 通过flag标志位，向是否显示边界控制点
		/// </summary>
		/// <param name="flag"></param>
		public void ShowOutBoder(bool flag)
		{
			IsShowBorder = flag;
			// Only the upper-left entry is checked for null; if InitOutBoder never ran, the
			// indexer throws KeyNotFoundException instead.
			if (_outBoderObjDict[eOutBoderType.eOutUpperLeftBoder] != null)
			{
				_outBoderObjDict[eOutBoderType.eOutUpperLeftBoder].SetActive(flag);
				_outBoderObjDict[eOutBoderType.eOutUpperMiddleBoder].SetActive(flag);
				_outBoderObjDict[eOutBoderType.eOutUpperRightBoder].SetActive(flag);

				_outBoderObjDict[eOutBoderType.eOutMiddleRightBoder].SetActive(flag);
				_outBoderObjDict[eOutBoderType.eOutLowerRightBoder].SetActive(flag);
				_outBoderObjDict[eOutBoderType.eOutLowerMiddleBoder].SetActive(flag);
				_outBoderObjDict[eOutBoderType.eOutLowerLeftBoder].SetActive(flag);
				_outBoderObjDict[eOutBoderType.eOutMiddleLeftBoder].SetActive(flag);
			}
		}

		/// <summary>
		/// 更新边界控制点RectTransform以及形态.
		/// </summary>
		public void UpdateOutBoder()
		{
			// Sizes come from the model's BoxCollider, so the collider must be present and already
			// sized before this runs.
			BoxCollider currentCollider = _form.TransModel.GetComponent<BoxCollider>();
			Vector2 size				= currentCollider.size;

			RectTransform vUpperBorderRt = _outBoderObjDict[eOutBoderType.eOutUpperMiddleBoder].GetComponent<RectTransform>();
			RectTransform vLowerBorderRt = _outBoderObjDict[eOutBoderType.eOutLowerMiddleBoder].GetComponent<RectTransform>();
			vUpperBorderRt.localScale = new Vector3(1, 1, 1);
			vLowerBorderRt.localScale = new Vector3(1, 1, 1);
			vUpperBorderRt.localEulerAngles = new Vector3(0, 0, 0);
			vLowerBorderRt.localEulerAngles = new Vector3(0, 0, 0);
			// Side handles span the width minus the full band; e.g. with a 200x100 collider and a
			// 16x16 band, the upper and lower handles are 184x8 at y = -46 and y = 46.
			vUpperBorderRt.sizeDelta 		= new Vector2(size.x - _formBoder.x, _formBoder.y / 2);
			vLowerBorderRt.sizeDelta 		= new Vector2(size.x - _formBoder.x, _formBoder.y / 2);
			vUpperBorderRt.localPosition 	= new Vector3(0, -size.y / 2 + _formBoder.y / 4, 0);
			vLowerBorderRt.localPosition 	= new Vector3(0, size.y / 2 - _formBoder.y / 4, 0);
			
			RectTransform vLeftBorderRt  = _outBoderObjDict[eOutBoderType.eOutMiddleLeftBoder].GetComponent<RectTransform>();
			RectTransform vRightBorderRt = _outBoderObjDict[eOutBoderType.eOutMiddleRightBoder].GetComponent<RectTransform>();
			vLeftBorderRt.localScale = new Vector3(1, 1, 1);
			vRightBorderRt.localScale = new Vector3(1, 1, 1);
			vLeftBorderRt.localEulerAngles = new Vector3(0, 0, 0);
			vRightBorderRt.localEulerAngles = new Vector3(0, 0, 0);
			// With the same 200x100 collider, the left and right handles are 8x84, placed at x =
			// 96 and x = -96.
			vLeftBorderRt.sizeDelta 		= new Vector2(_formBoder.x / 2, size.y - _formBoder.y);
			vRightBorderRt.sizeDelta 		= new Vector2(_formBoder.x / 2, size.y - _formBoder.y);
			vLeftBorderRt.localPosition 	= new Vector3(size.x / 2 - _formBoder.x / 4, 0, 0);
			vRightBorderRt.localPosition 	= new Vector3(-size.x / 2 + _formBoder.x / 4, 0, 0);

			RectTransform vUpLeftBorderRt  = _outBoderObjDict[eOutBoderType.eOutUpperLeftBoder].GetComponent<RectTransform>();
			vUpLeftBorderRt.localScale = new Vector3(1, 1, 1);
			vUpLeftBorderRt.localEulerAngles = new Vector3(0, 0, 0);
			// Each corner is 8x8; with a 200x100 collider the corners sit at x = ±96 and y = ±46.
			vUpLeftBorderRt.sizeDelta = new Vector2(_formBoder.x / 2, _formBoder.y / 2);
			vUpLeftBorderRt.localPosition = new Vector3(-size.x/2+_formBoder.x/4, +size.y / 2 - _formBoder.y / 4, 0);

			RectTransform vUpRightBorderRt  = _outBoderObjDict[eOutBoderType.eOutUpperRightBoder].GetComponent<RectTransform>();
			vUpRightBorderRt.localScale = new Vector3(1, 1, 1);
			vUpRightBorderRt.localEulerAngles = new Vector3(0, 0, 0);
			vUpRightBorderRt.sizeDelta = new Vector2(_formBoder.x / 2, _formBoder.y / 2);
			vUpRightBorderRt.localPosition = new Vector3(+size.x / 2 - _formBoder.x / 4, size.y / 2 - _formBoder.y / 4, 0);


			RectTransform vLowLeftBorderRt  = _outBoderObjDict[eOutBoderType.eOutLowerLeftBoder].GetComponent<RectTransform>();
			vLowLeftBorderRt.localScale = new Vector3(1, 1, 1);
			vLowLeftBorderRt.localEulerAngles = new Vector3(0, 0, 0);
			vLowLeftBorderRt.sizeDelta = new Vector2(_formBoder.x / 2, _formBoder.y / 2);
			vLowLeftBorderRt.localPosition = new Vector3(-size.x / 2 + _formBoder.x / 4, -size.y / 2 + _formBoder.y / 4, 0);


			RectTransform vLowRightBorderRt  = _outBoderObjDict[eOutBoderType.eOutLowerRightBoder].GetComponent<RectTransform>();
			vLowRightBorderRt.localScale = new Vector3(1, 1, 1);
			vLowRightBorderRt.localEulerAngles = new Vector3(0, 0, 0);
			vLowRightBorderRt.sizeDelta = new Vector2(_formBoder.x / 2, _formBoder.y / 2);
			vLowRightBorderRt.localPosition = new Vector3(+size.x / 2 - _formBoder.x / 4, -size.y / 2 + _formBoder.y / 4, 0);
		}

		/// <summary>
		/// 反转y轴
		/// </summary>
		/// <param name="angle"></param>
		public void InvertY(float angle)
		{
			// Each handle's whole local rotation is replaced by (0, angle, 0); a later
			// UpdateOutBoder sets all of them back to zero.
			_outBoderObjDict[eOutBoderType.eOutUpperLeftBoder].transform.localEulerAngles 		= new Vector3(0, angle, 0);
			_outBoderObjDict[eOutBoderType.eOutUpperMiddleBoder].transform.localEulerAngles = new Vector3(0, angle, 0);
			_outBoderObjDict[eOutBoderType.eOutUpperRightBoder].transform.localEulerAngles 		= new Vector3(0, angle, 0);
			
			_outBoderObjDict[eOutBoderType.eOutMiddleRightBoder].transform.localEulerAngles = new Vector3(0, angle, 0);
			_outBoderObjDict[eOutBoderType.eOutLowerRightBoder].transform.localEulerAngles 		= new Vector3(0, angle, 0);
			_outBoderObjDict[eOutBoderType.eOutLowerMiddleBoder].transform.localEulerAngles = new Vector3(0, angle, 0);
			_outBoderObjDict[eOutBoderType.eOutLowerLeftBoder].transform.localEulerAngles 	= new Vector3(0, angle, 0);
			_outBoderObjDict[eOutBoderType.eOutMiddleLeftBoder].transform.localEulerAngles = new Vector3(0, angle, 0);
		}
	}
}

/*
 * Lets a user resize a form's rows or columns by dragging a divider line. Pointer enter arms the
 * line unless dragging is disabled, no form is attached, or the selected form is being moved,
 * rotated or dragged. Pointer exit disarms it unless a cursor drag is running. A left-button press
 * on an armed line subscribes OnEndDrag to TableCursorDrag, marks the cursor drag as running and
 * hands the line to the form's PartingLineDragControl, which moves it.
 */
using PriviZo.Form.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using PriviZo.Form.Drag;
using System;
using System.Collections.Generic;

namespace PriviZo.Form
{
	/// <summary>
	/// A row or column divider of a form. Pointer enter arms it. Pointer down then starts a divider
	/// drag through TableCursorDrag and the form's PartingLineDragControl. The pointer events reach
	/// it once, through the listener components it adds in Awake.
	/// </summary>
	public class MonPartingLine : MonoBehaviour
	{
		/// <summary>
		/// Each action receives this line's GameObject and its PartingLineType; none of them fires
		/// while FormSetting.CanDragPartingLine is false.
		/// </summary>
		public  Action<GameObject, PartingLineType> onEnterAction;
		public  Action<GameObject, PartingLineType> onExitAction;
		public  Action<GameObject, PartingLineType> onBeginDragAction;
		public  Action<GameObject, PartingLineType> onEndDragAction;
		private PartingLineType _partingLineType;
		private ItemFormComp _currentItemForm;
		/// <summary>
		/// PartingLineDragControl treats index 0 as the first line and the row or column count as
		/// the last line.
		/// </summary>
		public int RowId;
		public int ColumnId;
		private RectTransform _mRectTransform;
		private Image _img;

		//4 0=右下 1=左下 2=左上 3=右上 "_0", "_180", "_90", "_270", "Right_Bottom", "Left_Bottom", "Left_Top", "Right_Top"
		private Dictionary<float, int> arrayOriginindex = new Dictionary<float, int>() {
			{0f,0},
			{-45f,3},
			{-90f,2},
			{-135f,1},
			{-180f,0},
			{-225f,3},
			{-270f,2},
			{-315f,1},
			{-360f,0},
		};//Z，ID

		/// <summary>
		/// PartingLine的类型
		/// </summary>
		public  PartingLineType PartingLineType 
		{
			get{ return _partingLineType; }
			set{ _partingLineType = value; }
		}

		/// <summary>
		/// PartingLine指向的role ItemForm
		/// </summary>
		public ItemFormComp CurrentItemForm 
		{
			get{ return _currentItemForm; }
			set{ _currentItemForm = value; }
		}

		/// <summary>
		/// 表格分割线的组件
		/// </summary>
		public  RectTransform mRectTransform
		{
			get
			{
				if (_mRectTransform == null)
					_mRectTransform = transform.GetComponent<RectTransform>(); 
				return _mRectTransform;
			}
		}

		/// <summary>
		/// Image组件
		/// </summary>
		public  Image Img
		{
			get
			{
				if (_img == null)
				{
					_img = transform.GetComponent<Image>();
				}
				return _img;
			}
		}

		public MonPartingLine()
		{
			
		}

		private void Awake()
		{
			PointerEnterEventListener.Get(gameObject).onPointerEnter.AddListener(OnPointerEnter);
			PointerExitEventListener.Get(gameObject).onPointerExit.AddListener(OnPointerExit);
			PointerDownEventListener.Get(gameObject).onPointerDown.AddListener(OnPointerDown);
		}


		/// <summary>
		/// 鼠标进入时调用此函数
		/// </summary>
		public void OnPointerEnter(PointerEventData eventData)
		{
			if (!FormSetting.CanDragPartingLine)
			{
				return;
			}

			if (onEnterAction != null)
			{
				onEnterAction(gameObject, PartingLineType);
			}

			if(CurrentItemForm == null)
				return;

			if (FormModule.Instance.CurrentSelectedItemForm != null)
			{
				var selectForm = FormModule.Instance.CurrentSelectedItemForm;
				var itemDrag = selectForm.FormItemDrag as FormItemDrag;
				if (FormDisplayManager.Instance.CurrentGizmosDrag.IsFormDragging(selectForm)
				    || (itemDrag != null && itemDrag.IsOnGizmosXYZRotated)
				)
					return;
				if (itemDrag != null && itemDrag.IsDragging)
				{
					return;
				}
			}
			// For a column line the index is shifted by two and wrapped, so index 3 becomes 1.
			float ScaledRotationAngle = CalScaleCursorRotation();

			//0=左上 1=左下 2=右下 3=右上
			//"Left_Top", "Left_Bottom", "Right_Bottom", "Right_Top"
			//0上 1下 2右 3左
			//"Top", "Bottom", "Right", "Left"
			if (_partingLineType == PartingLineType.Column)
			{
				ScaledRotationAngle = ((int)(ScaledRotationAngle + 2f)) % 4;
			}

			// Arming here is what OnPointerDown checks before it starts a drag.
			canClick = true;
			IsContinueTest = true;
		}

		/// <summary>
		/// Matches the world z rotation to a key within 22.5 degrees: a z of 270 meets key -90
		/// because 360 - 90 - 270 = 0, which gives index 2. A line seen from behind, or one
		/// mirrored by a negative product of its scale components, adds 4, so results run from 0 to
		/// 7.
		/// </summary>
		private float CalScaleCursorRotation()
		{
			var forUIObj = gameObject;
			float offsetcheckangle = 0;
			float offsetMinAngle = 22.5f;
			float angle2EulerAngle = -45f;
			bool isFacedWithCamera = FormUtility.IsFacedWithCamera(FormDisplayManager.Instance.MainCamera, forUIObj.transform.forward);
			bool isMirrorState = false;
			var x = forUIObj.transform.localScale.x;
			var y = forUIObj.transform.localScale.y;
			var z = forUIObj.transform.localScale.z;
			if (x * z * y < 0)
			{
				isMirrorState = true;
			}
			float z1 = forUIObj.transform.eulerAngles.z;
			float ret = 0;
			foreach (var i in arrayOriginindex.Keys)
			{
				float checkvalue = 360f + i - z1;
				if (Mathf.Abs(checkvalue) <= offsetMinAngle)
				{
					if (isMirrorState)
					{
						offsetcheckangle -= i;
					}
					else
					{
						offsetcheckangle += i;
					}
					ret = arrayOriginindex[i];
					break;
				}
			}
			if (!isFacedWithCamera || isMirrorState)
			{
				offsetcheckangle = -offsetcheckangle;
				ret = ret + 4f;
			}
			return ret;
		}

		public bool IsContinueTest
		{
			get{ return this._isContinueTest; }
			set { this._isContinueTest = value; }
		}

		bool _isContinueTest = true;

		public void OnPointerExit(PointerEventData eventData)
		{
			if (!FormSetting.CanDragPartingLine)
			{
				return;
			}
			if (onExitAction != null)
			{
				onExitAction(gameObject, PartingLineType);
			}

			if (CurrentItemForm == null)
			{
				return;
			}
			var itemDrag = CurrentItemForm.FormItemDrag as FormItemDrag;
			if (FormDisplayManager.Instance.CurrentGizmosDrag.IsFormDragging(CurrentItemForm)
			    || (itemDrag != null && itemDrag.IsOnGizmosXYZRotated))
				return;
			// While a cursor drag is running the line stays armed, so leaving it in the middle of
			// a drag does not disarm it.
			if (!TableCursorDrag.Instance.IsDragging)
			{
				canClick = false;
				IsContinueTest = false;
			}
		}
		bool canClick = false;
		/// <summary>
		/// 鼠标在UI层按下的时候调用此函数
		/// </summary>
		public void OnPointerDown(PointerEventData eventData)
		{
			if (!FormSetting.CanDragPartingLine)
			{
				return;
			}

			if (CurrentItemForm == null)
				return;

			if (!canClick)
				return;

			IsContinueTest = false;
			// Only a left-button press in this same frame starts a drag; IsContinueTest is cleared
			// either way.
			if (Input.GetMouseButtonDown(0))
			{
				TableCursorDrag cursorDrag = TableCursorDrag.Instance;

				// OnEndDrag is added to TableCursorDrag's end action here and removes itself again
				// when it runs.
				cursorDrag.onEndDragAction = (Action)Delegate.Combine(cursorDrag.onEndDragAction, new Action(OnEndDrag));
				TableCursorDrag.Instance.IsDragging = true;
				CurrentItemForm.PartingLineDragControl.RegistData(this, CurrentItemForm);

				OnBeginDrag();
			}
		}

		/// <summary>
		/// 鼠标是否在UI层上
		/// </summary>
		/// <returns><c>true</c>, if hover U was ised, <c>false</c> otherwise.</returns>
		[Obsolete("Please don't use this.")]
		public bool GetIsHoverUI()
		{
			Ray ray = FormDisplayManager.Instance.MainCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			// Casts up to 15000 units against the form layer only, and returns true only when the
			// hit is the form's own object.
			if (Physics.Raycast(ray, out hit, 15000f, 1 << FormLayerID.LayerForm))
			{
				if (hit.collider.gameObject != CurrentItemForm.TransModel.gameObject)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// PartingLine开始拖动时调用此函数
		/// </summary>
		public void OnBeginDrag()
		{
			if (!FormSetting.CanDragPartingLine)
			{
				return;
			}

			if (onBeginDragAction != null)
			{
				onBeginDragAction(gameObject, PartingLineType);
			}
		}

		/// <summary>
		/// PartingLine开始拖动时结束调用此函数
		/// </summary>
		public void OnEndDrag()
		{
			if (!FormSetting.CanDragPartingLine)
			{
				return;
			}
			TableCursorDrag cursorDrag = TableCursorDrag.Instance;
			// Removing a new delegate for the same method and target detaches the one added in
			// OnPointerDown.
			cursorDrag.onEndDragAction = (Action)Delegate.Remove(cursorDrag.onEndDragAction, new Action(OnEndDrag));
			if (onEndDragAction != null)
			{
				onEndDragAction(gameObject, PartingLineType);
			}
		}
	}
}

namespace EltaTix
{
	using EltaTix.CursorSystem;
	using PriviZo.Form;
	using UnityEngine;

	/// <summary>
	/// The form's cursor: the item's move cursor over the form, and over one of its parting lines (while the form lets
	/// them show) the split cursor of a column or a row in front of it; a dragged line keeps it until the drag ends.
	/// </summary>
	public class FormMouseCursor : ItemMouseCursor
	{
		private ItemFormComp _form;
		private CursorStyle _lineCursor = CursorStyle.Undefined;
		private bool _isOverLine = false;
		private bool _isDragLine = false;

		public void Init(ItemFormComp form)
		{
			_form = form;
			_form.onEnterPartingLineAction += OnEnterPartingLine;
			_form.onExitPartingLineAction += OnExitPartingLine;
			_form.onBeginDragPartingLineAction += OnBeginDragPartingLine;
			_form.onEndDragPartingLineAction += OnEndDragPartingLine;
		}

		private void OnDestroy()
		{
			if (_form != null)
			{
				_form.onEnterPartingLineAction -= OnEnterPartingLine;
				_form.onExitPartingLineAction -= OnExitPartingLine;
				_form.onBeginDragPartingLineAction -= OnBeginDragPartingLine;
				_form.onEndDragPartingLineAction -= OnEndDragPartingLine;
			}
		}

		private void OnEnterPartingLine(GameObject obj, PartingLineType type)
		{
			_isOverLine = true;
			if (_isDragLine || !_form.CanShowPartingLineCursor)
			{
				return;
			}
			HideLineCursor();
			_lineCursor = type == PartingLineType.Column ? CursorStyle.Split_Line_H : CursorStyle.Split_Line_V;
			CursorManager.Enqueue(new CursorInfo() { cursorStyle = _lineCursor, bindObj = obj, priority = 1 });
		}

		private void OnExitPartingLine(GameObject obj, PartingLineType type)
		{
			_isOverLine = false;
			if (!_isDragLine)
			{
				HideLineCursor();
			}
		}

		private void OnBeginDragPartingLine(GameObject obj, PartingLineType type)
		{
			_isDragLine = true;
		}

		private void OnEndDragPartingLine(GameObject obj, PartingLineType type)
		{
			_isDragLine = false;
			if (!_isOverLine)
			{
				HideLineCursor();
			}
		}

		private void HideLineCursor()
		{
			if (_lineCursor != CursorStyle.Undefined)
			{
				CursorManager.Dequeue(_lineCursor);
				_lineCursor = CursorStyle.Undefined;
			}
		}
	}
}

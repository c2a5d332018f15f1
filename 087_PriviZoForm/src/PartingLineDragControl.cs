/*
 * Moves a temporary dotted line that previews a row or column divider drag, then writes the new
 * sizes into the form data. RegistData must run first: it copies the divider's type and indices,
 * computes the start point and the allowed move range, and activates the preview. While the left
 * button is held, Update makes the preview follow the mouse within that range. On release Update
 * calls CalculationMove, which turns the distance moved into new column widths or a row height,
 * re-lays the form and hides the preview; Update then ends the cursor drag and turns gizmos back
 * on.
 */
using PriviZo.Form.Drag;
using PriviZo.Form.Events;
using UnityEngine;
using UnityEngine.UI;

namespace PriviZo.Form
{
    public class PartingLineDragControl : MonoBehaviour
    {
        private RectTransform _rectTrans;
        private Image _img;
        private ItemFormComp _itemForm;
        private int _rowId;
        private int _colId;
        private CanvasPlugin.ViewCanvasComp _viewCanvas;
        private PartingLineType _partingLineType = PartingLineType.Column;
        /// <summary>
        /// Bounds for the preview's x (column) or y (row) in the form's local space; float.MinValue
        /// or float.MaxValue leaves that side open.
        /// </summary>
        private float _minMoveRange = 0f;
        private float _maxMoveRange = 0f;
        /// <summary>
        /// Preview position at drag start; CalculationMove measures the move from here.
        /// </summary>
        private Vector2 _startPoint = Vector2.zero;

        /// <summary>
        /// PartingLine的RectTransform
        /// </summary>
        public RectTransform RectTrans
        {
            get
            {
                if (_rectTrans == null)
                {
                    _rectTrans = transform.GetComponent<RectTransform>();
                }
                return _rectTrans;
            }
        }

        /// <summary>
        /// PartingLine的Image
        /// </summary>
        public Image Img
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

        /// <summary>
        /// 当前拖拽的PaltingLine
        /// </summary>
        public MonPartingLine CurrentDragLine { get; set; }

        /// <summary>
        /// 初始化拖拽分割线所需的必要信息
        /// </summary>
        /// <param name="partingLine">PaltingLine本身</param>
        /// <param name="itemForm">指针指向的RoleTable</param>
        public void RegistData(MonPartingLine partingLine, ItemFormComp itemForm)
        {
            _partingLineType = partingLine.PartingLineType;
            _itemForm = itemForm;
            _rowId = partingLine.RowId;
            _colId = partingLine.ColumnId;

            //根据分割线类型初始化拖拽范围
            if (_partingLineType == PartingLineType.Column)    //竖分割线拖动
            {
                ChangeShowImg(FormConfig.VerticalDottedLine);
                // The preview is 2 units wide and as tall as the table.
                RectTrans.sizeDelta = new Vector2(2f, _itemForm.TableSize.y);
                if (_colId == 0)       //第一个竖形分割线
                {
                    // First column line: limited only on the right, so the first column keeps at
                    // least MinCellWidth plus half the line width; for example width 100,
                    // MinCellWidth 20 and line width 2 give a maximum of 79.
                    _minMoveRange = float.MinValue; ;
                    _maxMoveRange = _itemForm.itemDataForm.ColumnWidthList[0] - FormSetting.MinCellWidth - itemForm.Style.NormalPartLineWidth / 2;
                    _startPoint = partingLine.mRectTransform.anchoredPosition;
                }
                else if (_colId == _itemForm.itemDataForm.ColumnWidthList.Count)   //最后一个竖形分割线
                {
                    // Last column line: limited only on the left, measured from the right border
                    // line, so the last column keeps MinCellWidth; for example a border at 300 and
                    // a last width of 100 with MinCellWidth 20 give a minimum of 220.
                    _minMoveRange = _itemForm.RightPartingLine.mRectTransform.anchoredPosition.x - (_itemForm.itemDataForm.ColumnWidthList[_colId - 1] - FormSetting.MinCellWidth);
                    _maxMoveRange = float.MaxValue;
                    _startPoint = partingLine.mRectTransform.anchoredPosition;
                }
                else
                {
                    // Inner line: starts at the right edge of the left column's cell in row RowId
                    // - 1, so RowId must be at least 1 here.
                    float xStart = _itemForm.VerticalContentList[_colId - 1].FormItemList[_rowId - 1].RectTrans.anchoredPosition.x
                        + _itemForm.itemDataForm.ColumnWidthList[_colId - 1];

                    float yStart = -_itemForm.TableSize.y;

                    _startPoint = new Vector2(xStart, yStart);

                    // Each neighbouring column may shrink to MinCellWidth; with xStart 150, widths
                    // 100 and 80 and MinCellWidth 20, the range is 70 to 210.
                    _minMoveRange = xStart - (_itemForm.itemDataForm.ColumnWidthList[_colId - 1] - FormSetting.MinCellWidth);
                    _maxMoveRange = xStart + (_itemForm.itemDataForm.ColumnWidthList[_colId] - FormSetting.MinCellWidth);
                }
            }
            else if (_partingLineType == PartingLineType.Row)     //横分割线拖动
            {
                ChangeShowImg(FormConfig.HorizontalDottedLine);
                RectTrans.sizeDelta = new Vector2(_itemForm.TableSize.x, 2f);
                if (_rowId == 0)         //第一个横向分割线
                {
                    _startPoint = partingLine.mRectTransform.anchoredPosition;
                    _maxMoveRange = float.MaxValue;
                    // Top row line: it can move up freely, but it can move down only until row 1
                    // is back at CellHeight.
                    _minMoveRange = _startPoint.y - (FormDisplayManager.Instance.GetRealCellHeight(itemForm, 1) - FormSetting.CellHeight);
                }
                else
                {                   
                    FormItem item = _itemForm.VerticalContentList[0].FormItemList[_rowId - 1];
                    _startPoint = new Vector2(0, partingLine.mRectTransform.anchoredPosition.y);

                    if (_rowId == _itemForm.FormRowCount)//最后一个横向分割线
                    {
                        _startPoint = partingLine.mRectTransform.anchoredPosition;
                        _minMoveRange = float.MinValue;
                    }
                    else
                    {                        
                        _minMoveRange = float.MinValue;    //暂时没有最小距离限制
                    }

                    // Other row lines can move down without limit, and they can move up only until
                    // the row above them is back at CellHeight.
                    _maxMoveRange = _startPoint.y +
                                    (FormDisplayManager.Instance.GetRealCellHeight(itemForm, _rowId) - FormSetting.CellHeight);
                }
            }

            RectTrans.anchoredPosition = _startPoint;
            CurrentPoint = _startPoint;         //初始化点位置，避免点击后分割线位置飘动
            gameObject.SetActive(true);
            // Update does nothing until this is set, and CalculationMove clears it again.
            _canDrag = true;
        }

        private bool _canDrag = false;
        private Vector2 CurrentPoint = Vector2.zero;

        /// <summary>
        /// 计算分割线拖动后的宽高
        /// </summary>
        public void CalculationMove()
        {
            _canDrag = false;
            Vector2 endPoint = RectTrans.anchoredPosition;
            _minMoveRange = 0;
            _maxMoveRange = 0;

            float moveUnit = 0.0f;

            if (_partingLineType == PartingLineType.Column)       //垂直分割线拖放
            {
                moveUnit = endPoint.x - _startPoint.x;
                int currentIdx = 0;
                int nextIdx = 1;
                if (_colId == 0)   //首个分割线
                {
                    // Dragging the first line to the right narrows the first column.
                    _itemForm.itemDataForm.ColumnWidthList[0] -= moveUnit;

                }
                else if (_colId == _itemForm.FormColumnCount)   //最后一个分割线
                {
                    currentIdx = _colId - 1;
                    nextIdx = _colId;

                    _itemForm.itemDataForm.ColumnWidthList[_colId - 1] += moveUnit;
                }
                else
                {
                    currentIdx = _colId - 1;
                    nextIdx = _colId + 1;
                    // An inner line moves width between its two neighbours and keeps their total:
                    // a move of +10 turns widths 100 and 80 into 110 and 70.
                    _itemForm.itemDataForm.ColumnWidthList[_colId - 1] += moveUnit;
                    _itemForm.itemDataForm.ColumnWidthList[_colId] -= moveUnit;
                }
                
                // Cell text heights are refreshed after widths change, because the measured height
                // depends on the width the text wraps at.
                FormDisplayManager.Instance.RefCellTextHeight(_itemForm);
                //修正表格描点
                if (_colId == 0)
                {
                    // Moving the first line keeps the upper right corner fixed, so the table grows
                    // or shrinks on its left side.
                    FormDisplayManager.Instance.ReCalcFormPosition(_itemForm, FormDisplayManager.eFixedFormCorner.eFixedUpperRight);
                }
                else
                {
                    FormDisplayManager.Instance.ReCalcFormPosition(_itemForm, FormDisplayManager.eFixedFormCorner.eFixedUpperLeft);
                }
            }
            else                                                //水平分割线拖放
            {

                moveUnit = endPoint.y - _startPoint.y;

                int currentIdx = 0;
                float rowHeight = 0;
                if (_rowId == 0)   //首个分割线
                {
                    currentIdx = 0;
                    // The top line adds the move to row 1; other lines subtract it from the row
                    // above them, since moving down gives a negative y. For example, a height of
                    // 40 and a move of -15 on an inner line give 55.
                    rowHeight = FormDisplayManager.Instance.GetRealCellHeight(_itemForm, currentIdx + 1) + moveUnit;
                }
                else
                {
                    currentIdx = _rowId - 1;
                    rowHeight = FormDisplayManager.Instance.GetRealCellHeight(_itemForm, currentIdx + 1) - moveUnit;
                }

                // Heights below CellHeight are raised to CellHeight; for example 40 with a move of
                // +30 gives 10, which is stored as CellHeight.
                _itemForm.itemDataForm.RowHeightList[currentIdx] = rowHeight < FormSetting.CellHeight ? FormSetting.CellHeight : rowHeight;

                //修正表格描点
                if (_rowId == 0)
                {
                    // Moving the top line keeps the lower left corner fixed.
                    FormDisplayManager.Instance.ReCalcFormPosition(_itemForm, FormDisplayManager.eFixedFormCorner.eFixedLowerLeft);
                }
                else
                {
                    FormDisplayManager.Instance.ReCalcFormPosition(_itemForm, FormDisplayManager.eFixedFormCorner.eFixedUpperLeft);
                }
            }

            gameObject.SetActive(false);
        }

        /// <summary>
        /// 改变切换为可拖放分割线图片
        /// </summary>
        /// <param name="texture">图片</param>
        public void ChangeShowImg(Sprite texture)
        {
            Img.sprite = texture;
        }

        private void Update()
        {
            // Nothing happens until RegistData has supplied a form with a Root and enabled
            // dragging.
            if(_itemForm == null || _itemForm.Root == null)
                return;
            if (!_canDrag)
                return;
            if (Input.GetMouseButton(0))        //是否按鼠标左键
            {
                //Root的Handler
                FormMouseEventHandler handler = _itemForm.Root.GetComponent<FormMouseEventHandler>();
                // The form root's FormMouseEventHandler is disabled on each frame the button is
                // held during a drag.
                if (handler != null)
                {
                    if (handler.enabled)
                    {
                        handler.enabled = false;
                    }
                }

                //射线检测,移动界面元素
                Vector2 mousePos = Input.mousePosition;
                // The ViewCanvasComp on the main camera is looked up once and cached; when
                // present, it remaps the mouse position to the current view before the conversion.
                if (_viewCanvas == null)
                {
                    _viewCanvas = FormDisplayManager.Instance.MainCamera.GetComponent<CanvasPlugin.ViewCanvasComp>();
                }
                if (_viewCanvas != null)
                {
                    mousePos = _viewCanvas.GetMousePosByCurView(mousePos.x, mousePos.y, Screen.width, Screen.height);
                }

                Vector2 worldPos = new Vector2();
                // Converts to the form rectangle's local space; when the point cannot be mapped,
                // the preview stays where it was for this frame.
                var isCanMove = RectTransformUtility.ScreenPointToLocalPointInRectangle(_itemForm.FormObjRectTrans, mousePos, FormDisplayManager.Instance.MainCamera, out worldPos);

                if (isCanMove)
                {
                    if (_partingLineType == PartingLineType.Column)
                    {
                        float xMove = Mathf.Clamp(worldPos.x, _minMoveRange, _maxMoveRange);
                        CurrentPoint = new Vector2(xMove, CurrentPoint.y);
                    }
                    else if (_partingLineType == PartingLineType.Row)
                    {            
                        // Row lines subtract the table height from the mouse y before clamping,
                        // while column lines clamp x directly.
                        float yMove = Mathf.Clamp(worldPos.y - _itemForm.TableSize.y, _minMoveRange, _maxMoveRange);
                        CurrentPoint = new Vector2(CurrentPoint.x, yMove);
                    }

                    RectTrans.anchoredPosition = CurrentPoint;
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                // On release the sizes are applied first, then the cursor drag ends and gizmos are
                // switched back on.
                CalculationMove();
                PriviZo.Form.Drag.TableCursorDrag.Instance.OnEndDrag(_partingLineType);
                FormEventManager.Instance.InvokeEnableGizmoEvent(true);
            }
        }

        private void OnDisable()
        {
            // If the control is disabled while TableCursorDrag still reports a drag, the drag is
            // ended from here as well.
            if (TableCursorDrag.Instance.IsDragging)
            {
                TableCursorDrag.Instance.OnEndDrag(_partingLineType);
            }
        }
    }
}

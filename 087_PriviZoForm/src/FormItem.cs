/*
 * Represents one cell of a grid form and links three things: its 1-based row and column in the
 * owning ItemFormComp, its CellData in the form's data, and a Unity object that is built lazily
 * from FormConfig.FormItemPrefab the first time CurrentTrans is read. RegistData sets the ids,
 * size and position. It then calls RefreshCellZone, which draws the background through
 * ChangeCellBackGroundColor and applies style defaults for bold, italic and text color unless
 * ChangeTextProperty has marked them as set by the user. Merged cells store FatherRow/FatheCol,
 * which point at the main cell, and ContiansAddRow/ContiansAddColumn, which count the extra rows
 * and columns it covers. Selection is the alpha of a CanvasGroup mask, and covered cells redirect
 * it to their main cell.
 */
using PriviZo.FlyingText3D;
using UnityEngine;
using UnityEngine.UI;

namespace PriviZo.Form
{
    /// <summary>
    /// This class is a plain object, not a component; its Unity side is the prefab instance it
    /// creates, plus a FormItemEventListener whose back reference points here.
    /// </summary>
    public class FormItem
    {
        // 单元格所在的列表容器
        private ItemFormComp _itemForm;

        // 单元格数据类
        public ItemFormCell itemFormCell;

        // 控件实体
        private FormItemEventListener _formItemListener;
        /// <summary>
        /// These cached component references stay null until the matching property below first asks
        /// for them.
        /// </summary>
        private Transform _currentTrans;
        private RectTransform _rectTrans;
        private CanvasGroup _itemMaskAlpha;
        private Image _cellBackImg;
        private RawImage _cellBackTexture;

        /// <summary>
        /// 单元格所在的表格
        /// </summary>
        public ItemFormComp ItemForm
        {
            get { return _itemForm; }
        } //只读

        // 这个FormItem是在Grid中的行列ID
        private int _rowId = 0;
        /// <summary>
        /// Both ids are 1-based and stay 0 until RegistData or the setters assign them; cellData,
        /// GetCellWidth and the list lookups subtract 1, so reading them at 0 would index -1.
        /// </summary>
        private int _columnId = 0;

        // 鼠标松开瞬间是否是选中状态
        private bool _isDragingAndSelected = false;
        // 鼠标左键是否按下
        private bool _isLeftButtonDown = false;
        // 鼠标左键是否弹起
        private bool _isLeftButtonUp = false;

        /// <summary>
        /// Only the form is stored here; no Unity object exists until CurrentTrans is first read.
        /// </summary>
        public FormItem(ItemFormComp itemForm)
        {
            _itemForm = itemForm;
        }

        /// <summary>
        /// 单元格列数据
        /// </summary>
        public CellData cellData
        {
            // Looks up the column first and then the row, and does so again on every access so it
            // follows id changes; for example, RowId 3 and ColumnId 2 read
            // VerticalContentDataList[1].FormCellDataList[2].
            get { return _itemForm.itemDataForm.VerticalContentDataList[ColumnId - 1].FormCellDataList[RowId - 1]; }
        }

        #region Attribute

        /// <summary>
        /// 单元格行ID
        /// </summary>
        public int RowId
        {
            get { return _rowId; }
            set { _rowId = value; }
        }

        /// <summary>
        /// 单元格列ID
        /// </summary>
        public int ColumnId
        {
            get { return _columnId; }
            set { _columnId = value; }
        }

        /// <summary>
        /// 获取单元格宽度
        /// </summary>
        public float GetCellWidth()
        {
            if (FormDisplayManager.Instance.IsPreView)
            {
                // In preview the form width is split evenly over the columns and raised to the
                // minimum if needed; for example, a width of 600 over 4 columns gives 150, and a
                // minimum of 200 would make it 200.
                float width = FormSetting.FormWidth / _itemForm.FormColumnCount;
                if (width < FormSetting.MinCellWidth) width = FormSetting.MinCellWidth;
                return width;
            }

            // In edit mode each column keeps its own stored width, indexed by ColumnId - 1.
            return _itemForm.itemDataForm.ColumnWidthList[ColumnId - 1];
        }

        /// <summary>
        /// 获取单元格高度
        /// </summary>
        public float GetCellHeight()
        {
            // 预览
            if (FormDisplayManager.Instance.IsPreView)
            {
                // Preview gives every row one fixed height, while edit mode asks
                // FormDisplayManager for this row's real height.
                return FormSetting.CellHeight;
            }

            // 编辑
            else
                return FormDisplayManager.Instance.GetRealCellHeight(_itemForm, RowId);
        }

        /// <summary>
        /// 事件监听
        /// </summary>
        public FormItemEventListener MouseEventListener
        {
            get { return _formItemListener; }
            set { _formItemListener = value; }
        }

        /// <summary>
        /// 鼠标松开瞬间是否是选中状态
        /// </summary>
        public bool IsDragingAndSelected
        {
            get { return _isDragingAndSelected; }
            set { _isDragingAndSelected = value; }
        }

        /// <summary>
        /// 鼠标左键是否按下
        /// </summary>
        public bool IsLeftButtonDown
        {
            get { return _isLeftButtonDown; }
            set { _isLeftButtonDown = value; }
        }

        /// <summary>
        /// 鼠标左键是否弹起
        /// </summary>
        public bool IsLeftButtonUp
        {
            get { return _isLeftButtonUp; }
            set { _isLeftButtonUp = value; }
        }

        /// <summary>
        /// 单元格
        /// </summary>
        public Transform CurrentTrans
        {
            get
            {
                // The first read builds the cell: it instantiates the prefab, parents it under the
                // form's grid, resets scale and rotation, copies the grid's layer, tags the root
                // and every child, and attaches the event listener; later reads return the cached
                // transform.
                if (_currentTrans == null)
                {
                    GameObject item = Object.Instantiate(FormConfig.FormItemPrefab) as GameObject;

                    _currentTrans = item.transform;

                    // 设置父节点
                    if (_itemForm.ItemGrid != null)
                    {
                        // Passing false keeps the prefab's local values relative to the grid,
                        // rather than preserving its world placement.
                        _currentTrans.SetParent(_itemForm.ItemGrid, false);
                    }

                    // 重置缩放
                    _currentTrans.localScale = Vector3.one;

                    // 重置旋转
                    _currentTrans.localRotation = Quaternion.identity;

                    // 设置层级
                    if (_itemForm.ItemGrid != null)
                        FormUtility.ChangeLayer(_currentTrans, _itemForm.ItemGrid.gameObject.layer, true);

                    //设置Tag
                    _currentTrans.tag = FormStrDef.TAG_FORM;

                    FormUtility.SetTagAllChildren(_currentTrans.gameObject, FormStrDef.TAG_FORM);

                    // 添加监听器
                    MouseEventListener = item.AddComponent(typeof (FormItemEventListener)) as FormItemEventListener;

                    // The back reference lets the listener's mouse handling reach this FormItem
                    // and its flags.
                    MouseEventListener.ParentFormItem = this;

                    // The text cell is built only once, from this cell's CellFillStr, and parsed
                    // into the prefab child named "ItemGrid"; because it reads cellData, RowId and
                    // ColumnId must already be valid when CurrentTrans is first used.
                    if (itemFormCell == null)
                    {
                        Transform textGrid = item.transform.Find("ItemGrid");
                        itemFormCell = new ItemFormCell(cellData.CellFillStr);
                        itemFormCell.itemForm = ItemForm;
                        itemFormCell.ParseTo(textGrid);
                    }

                    // The ids are copied to the text object only here, when the Unity object is
                    // created.
                    itemFormCell.itemText.RowId = RowId;
                    itemFormCell.itemText.ColID = ColumnId;
                }

                return _currentTrans;
            }
        }

        // 获取RectTrans
        public RectTransform RectTrans
        {
            get
            {
                if (_rectTrans == null)
                {
                    // Reading this property, or any of the component getters below, goes through
                    // CurrentTrans and therefore creates the cell object if it does not exist yet.
                    _rectTrans = CurrentTrans.GetComponent<RectTransform>();
                }

                return _rectTrans;
            }
        }

        // 获取遮罩透明度控制
        public CanvasGroup ItemMaskAlpha
        {
            get
            {
                if (_itemMaskAlpha == null)
                {
                    // The first CanvasGroup found on the cell or its children serves as the
                    // selection mask; an alpha of 1 means selected and 0 means cleared.
                    _itemMaskAlpha = CurrentTrans.GetComponentInChildren<CanvasGroup>();
                }

                return _itemMaskAlpha;
            }
        }

        // 单元格图片背景
        public Image CellBackImg
        {
            get
            {
                if (_cellBackImg == null)
                {
                    // The two background graphics are found by name among the direct children of
                    // the cell root.
                    _cellBackImg = CurrentTrans.Find("ColorImg").GetComponent<Image>();
                }

                return _cellBackImg;
            }
        }

        // 单元格纹理背景
        public RawImage CellBackTexture
        {
            get
            {
                if (_cellBackTexture == null)
                {
                    _cellBackTexture = CurrentTrans.Find("Texture").GetComponent<RawImage>();
                }

                return _cellBackTexture;
            }
        }

        // 单元格包含的单元个数
        public int ContiansAddColumn
        {
            // Both merge counts read and write the form's CellData entry directly, so changes are
            // shared with the rest of the form.
            get { return cellData.ContiansAddColumn; }
            set { cellData.ContiansAddColumn = value; }
        }

        // 单元格包含的行个数
        public int ContiansAddRow
        {
            get { return cellData.ContiansAddRow; }
            set { cellData.ContiansAddRow = value; }
        }

        #endregion

        #region SetCallBack

        /// <summary>
        /// The ids must be assigned first, because the size getters, cellData and RefreshCellZone
        /// all index with them; for example, column 2 in edit mode takes ColumnWidthList[1] as its
        /// width.
        /// </summary>
        public void RegistData(float offsetX, float offsetY, int columnId, int rowId)
        {
            RowId = rowId;
            ColumnId = columnId;

            // 设定大小
            float width = GetCellWidth();
            float height = GetCellHeight();

            RectTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
            RectTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);

            // 设定X、Y位置
            RectTrans.anchoredPosition = new Vector2(offsetX, offsetY);

            // Redraws the background and text for the data at the new position before the object
            // is shown.
            RefreshCellZone();

            // 显示单元格
            CurrentTrans.gameObject.SetActive(true);
        }

        // 设定单元格背景
        public void ChangeCellBackGroundColor()
        {
            // Each fill type leaves exactly one of the two background graphics active; None keeps
            // the image visible but sets its alpha to 0 and keeps its existing RGB.
            switch (cellData.Filling.fillingType)
            {
                case FillingType.None:
                    CellBackImg.color = new Color(CellBackImg.color.r, CellBackImg.color.g, CellBackImg.color.b, 0);
                    CellBackImg.gameObject.SetActive(true);

                    CellBackTexture.texture = null;
                    CellBackTexture.gameObject.SetActive(false);
                    break;

                case FillingType.Color:
                    //加上个别处理
                    Color linecColor = cellData.Filling.color;
                    // A stored color with alpha 0 means the style's row colors are used: row 1
                    // gets the title color, even rows get IntervalRowColor1 and odd rows get
                    // IntervalRowColor2, so row 4 gets color 1 and row 5 gets color 2.
                    if (cellData.Filling.color.a == 0)
                    {
                        if (RowId == 1)
                            linecColor = _itemForm.Style.TitleRowColor;
                        else
                        {
                            if (RowId % 2 == 0)
                                linecColor = _itemForm.Style.IntervalRowColor1;
                            else
                                linecColor = _itemForm.Style.IntervalRowColor2;
                        }
                    }

                    // Filling.alpha always replaces the alpha, so the stored color's alpha acts
                    // only as the switch above.
                    linecColor.a = cellData.Filling.alpha;
                    CellBackImg.color = linecColor;
                    CellBackImg.gameObject.SetActive(true);

                    CellBackTexture.texture = null;
                    CellBackTexture.gameObject.SetActive(false);
                    break;

                case FillingType.Gradient:
                    // The gradient texture is generated again on every call; a white tint carries
                    // the fill alpha, and the full UV rect stretches the gradient once across the
                    // cell.
                    CellBackTexture.texture =
                        GradientColorUtility.GetLinearGradientColorTexture(cellData.Filling.gradientColor);
                    CellBackTexture.color = new Color(1, 1, 1, cellData.Filling.alpha);
                    CellBackTexture.uvRect = new Rect(0, 0, 1, 1);

                    CellBackTexture.gameObject.SetActive(true);
                    CellBackImg.gameObject.SetActive(false);
                    break;

                case FillingType.Texture:
                    // An optional FormSetting.OnConvertPath hook may rewrite the stored path
                    // before the file is checked.
                    var texturePath = cellData.Filling.texture.path;
                    if (FormSetting.OnConvertPath != null) {
                        texturePath = FormSetting.OnConvertPath(texturePath);
                    }
                    // Any exception while reading or decoding the file is logged and not rethrown,
                    // so the code below still switches the cell to texture mode.
                    try
                    {
                        if (System.IO.File.Exists(texturePath))
                        {
                            // The full path is used as the pool key, so different relative
                            // spellings of one file share a single pooled texture.
                            texturePath = System.IO.Path.GetFullPath(texturePath);
                            Texture2D img;
                            // The file is loaded again when the pool has no entry or holds a null
                            // one; LoadImage resizes the 2x2 placeholder to the image size before
                            // it is compressed, applied and pooled.
                            if (!TexturePool.GetTexture(texturePath, out img) || img == null)
                            {
                                img = new Texture2D(2, 2);
                                img.LoadImage(System.IO.File.ReadAllBytes(texturePath));
                                img.Compress(true);
                                img.Apply();
                                TexturePool.AddTexture(texturePath, img);
                            }
                            CellBackTexture.texture = img;

                            FillingTexture texture = cellData.Filling.texture;
                            float x = 1, y = 1;
                            // Without repeat the image is stretched once; with repeat the tile
                            // count is the cell size divided by the image size, so a 200x100 cell
                            // with a 50x50 image gives 4x2 tiles.
                            if (texture.repeat)
                            {
                                x = CellBackTexture.rectTransform.rect.width / img.width;
                                y = CellBackTexture.rectTransform.rect.height / img.height;
                            }
                            // The tile count is then divided by the scale, so a scale of 2 turns
                            // 4x2 into 2x1; a scale of 0 gives 0 instead of dividing by zero, and
                            // the offset becomes the UV origin.
                            if (texture.scale.x == 0)
                                x = 0;
                            else
                                x /= texture.scale.x;
                            if (texture.scale.y == 0)
                                y = 0;
                            else
                                y /= texture.scale.y;

                            CellBackTexture.uvRect = new Rect(texture.offset.x, texture.offset.y, x, y);
                        }
                        else
                        {
                            Debug.LogError("Can't get form filling texture." + texturePath);
                        }
                    }
                    catch (System.Exception err)
                    {
                        Debug.LogException(err);
                    }

                    CellBackTexture.color = new Color(1, 1, 1, cellData.Filling.alpha);
                    CellBackTexture.gameObject.SetActive(true);
                    CellBackImg.gameObject.SetActive(false);
                    break;
            }
        }

        [System.ObsoleteAttribute("Please use SetFilling replace.")]
        public void SetCellColor(Color showColor, bool isClear = false)
        {
            // Wraps the color in a new Filling: isClear selects None and otherwise Color, and
            // SetFilling then stores and draws it.
            Filling filling = new Filling();
            filling.fillingType = (isClear ? FillingType.None : FillingType.Color);
            filling.color = showColor;
            SetFilling(filling);
        }

        /// <summary>
        /// A null filling is ignored; otherwise the cell data takes this Filling object and the
        /// background is redrawn at once.
        /// </summary>
        public void SetFilling(Filling filling)
        {
            if(filling != null)
            {
                cellData.Filling = filling;
                ChangeCellBackGroundColor();
            }
        }

        public void SetAlpha(float value)
        {
            // Changes the existing Filling in place; every fill type then uses this value as its
            // final alpha.
            cellData.Filling.alpha = value;
            ChangeCellBackGroundColor();
        }

        public void SetCellTexture(string showImgStr)
        {
        }

        // 清除当前单元格的遮盖
        public void SetFileClear()
        {
            // An alpha of 0 is the unselected state that IsCheck tests against.
            ItemMaskAlpha.alpha = 0;
        }

        // 清除当前单元格，准备复用
        public void ClearUp()
        {
            // Hides and deselects the cell but keeps the object and its text cell, so RegistData
            // can reuse them at another position.
            CurrentTrans.gameObject.SetActive(false);
            SetFileClear();
        }

        // 设定单元格
        public void RefreshCellZone()
        {
            // A covered cell, one with both father ids nonzero, only has its own mask cleared here
            // before the shared background and text steps below.
            if (cellData.FatherRow != 0 && cellData.FatheCol != 0)
            {
                SetFileClear();
            }
            else
            {
                float width = GetCellWidth();
                float height = GetCellHeight();

                if (!FormDisplayManager.Instance.IsPreView)
                {
                    width = _itemForm.itemDataForm.ColumnWidthList[ColumnId - 1];
                    height = GetCellHeight();

					// The merged extent adds the following columns and rows; for example, ColumnId
					// 2 with ContiansAddColumn 2 adds ColumnWidthList[2] and [3], which are
					// columns 3 and 4, and rows use GetRealCellHeight for RowId+1 onward.
					for (int i = 0; i < cellData.ContiansAddColumn; ++i)
						width += _itemForm.itemDataForm.ColumnWidthList[ColumnId + i];
					for (int i = 0; i < cellData.ContiansAddRow; ++i)
						height += FormDisplayManager.Instance.GetRealCellHeight(_itemForm, RowId + i + 1);
				}
			}

            // 根据背景类型设置单元格背景色
            ChangeCellBackGroundColor();

            // 单元格文字及格式
            if (itemFormCell != null)
            {
                // The displayed text is pushed from CellFillStr on every refresh, so data changes
                // appear only after this runs.
                if (itemFormCell.itemText != null)
                {
                    itemFormCell.itemText.itemDataText = cellData.CellFillStr.Text;
                }

                if (itemFormCell.itemText != null)
                {
                    // Style defaults apply only while the user has not set the property through
                    // ChangeTextProperty. RichInfo is read, changed and assigned back, and the
                    // same value is written as a tag that spans the whole text from 0 to
                    // Text.Length.
                    if (!cellData.IsSetTextBoldFormat)
                    {
                        var richInfo = itemFormCell.itemText.RichInfo;
                        //设置格式
                        if (RowId == 1)
                        {
                            richInfo.isBold = ItemForm.Style.TitleRowTextIsBold;
                        }
                        else
                        {
                            richInfo.isBold = ItemForm.Style.OtherRowTextIsBold;
                        }
                        itemFormCell.itemText.RichInfo = richInfo;
                        SelectionRichEffect.SetSelectionRichEffect(itemFormCell.itemText.ParagraphInfo,
                            RichTextTagType.Bold, richInfo.isBold.ToString(), 0, itemFormCell.itemText.Text.Length);
                    }

                    // The italic default is always off, whatever the row.
                    if (!cellData.IsSetTextItalicFormat)
                    {
                        var richInfo = itemFormCell.itemText.RichInfo;
                        //设置格式
                        richInfo.isItalic = false;
                        itemFormCell.itemText.RichInfo = richInfo;
                        SelectionRichEffect.SetSelectionRichEffect(itemFormCell.itemText.ParagraphInfo,
                            RichTextTagType.Italic, richInfo.isItalic.ToString(), 0, itemFormCell.itemText.Text.Length);
                    }

                    if (!cellData.IsSetTextColor)
                    {
                        var richInfo = itemFormCell.itemText.RichInfo;
                        //设置格式
                        if (RowId == 1)
                        {
                            richInfo.textFilling.color = ItemForm.Style.TitleRowTextColor;
                        }
                        else
                        {
                            richInfo.textFilling.color = ItemForm.Style.OtherRowTextColor;
                        }
                        itemFormCell.itemText.RichInfo = richInfo;
                        // The color tag takes the color as the string produced by
                        // FormUtility.EncodeColor.
                        string color = FormUtility.EncodeColor(richInfo.textFilling.color);
                        SelectionRichEffect.SetSelectionRichEffect(itemFormCell.itemText.ParagraphInfo,
                            RichTextTagType.Color, color, 0, itemFormCell.itemText.Text.Length);
                    }
                }

                // Fresh runs whenever a text cell exists, even if it has no itemText.
                itemFormCell.Fresh();
			}
        }

        [System.ObsoleteAttribute("Please don't use this.")]
        // 设定单元格之间的分割线状态
        public void SetRightPartingLineState()
        {
        }

        [System.ObsoleteAttribute("Please don't use this.")]
        // 设定单元格之间的分割线是否显示
        public void ShowRightPartingLineState(bool display)
        {
        }

        [System.ObsoleteAttribute("Please don't use this.")]
        // 设定单元格之间的分割线状态
        public void SetBottomPartingLineState()
        {
        }

        [System.ObsoleteAttribute("Please don't use this.")]
        // 设定单元格之间的分割线是否显示
        public void ShowBottomPartingLineState(bool display)
        {
        }

        public void UpdateBoxCollider()
        {
            // Sizes a BoxCollider on the cell root to the rect: sizeDelta matches the rect size
            // when the anchors sit together, and the center follows the pivot, so a 100x40 rect
            // with a top-left pivot is centered at (50,-20).
            BoxCollider bc = RectTrans.GetComponent<BoxCollider>();

            if (bc)
            {
                bc.size = RectTrans.sizeDelta;
                bc.center = RectTrans.rect.center;
            }
        }

        #endregion

        /// <summary>
        /// 显示mask
        /// </summary>
        /// <param name="display"></param>
        public void SetItemMaskDisplay(bool display)
        {
            // Showing the mask on a covered cell lights the main cell's mask instead, while hiding
            // clears only this cell's own mask.
            if (display)
            {
                if (cellData.FatherRow != 0 && cellData.FatheCol != 0)
                {
                    FormItem childFormItem =
                        _itemForm.VerticalContentList[cellData.FatheCol - 1].FormItemList[cellData.FatherRow - 1];
                    childFormItem.ItemMaskAlpha.alpha = 1;
                }
                else
                {
                    ItemMaskAlpha.alpha = 1;
                }
            }
            else
            {
                ItemMaskAlpha.alpha = 0;
            }
        }

        public void DeactivateInput()
        {
            // The text object is cast to BaseInstance to reach its Root, and the input field there
            // loses focus only if it currently has it.
            FlyingText3DInput input = ((PriviZo.DataProvider.BaseData.BaseInstance)itemFormCell.itemText).Root.GetComponent<FlyingText3DInput>();
            if (input != null && input.IsFocus)
            {
                input.DeactivateInputField();
            }
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        /// <returns></returns>
        public bool IsCheck()
        {
            bool isCheck = false;

            // Mirrors SetItemMaskDisplay: a covered cell reports its main cell's mask, and
            // Approximately allows for float error around 1.
            if (cellData.FatherRow != 0 && cellData.FatheCol != 0)
            {
                isCheck = Mathf.Approximately(
                    _itemForm.VerticalContentList[cellData.FatheCol - 1].FormItemList[cellData.FatherRow - 1].ItemMaskAlpha.alpha,
                    1);
            }
            else
            {
                isCheck = Mathf.Approximately(ItemMaskAlpha.alpha, 1);
            }

            return isCheck;
        }

        /// <summary>
        /// 获取单元格对应的主单元格
        /// </summary>
        /// <returns></returns>
        public FormItem GetFatherItem()
        {
            FormItem mainItem = null;

            // Returns null when there is no form, when a father id lies outside 1..count
            // (including 0 for a main cell), or when the column entry is null.
            if (_itemForm != null)
            {
                //主单元格存在，而且Row小于等于行数，col小于等于列数
                if (cellData.FatheCol > 0 && cellData.FatheCol <= _itemForm.FormColumnCount && cellData.FatherRow > 0 &&
                    cellData.FatherRow <= _itemForm.FormRowCount)
                {
                    VerticalContent verticalContent = _itemForm.VerticalContentList[cellData.FatheCol - 1];

                    if (verticalContent != null)
                    {
                        mainItem = verticalContent.FormItemList[cellData.FatherRow - 1];
                    }
                }
            }

            return mainItem;
        }

        /// <summary>
        /// 获取单元格非主单元格
        /// </summary>
        /// <returns></returns>
        public System.Collections.Generic.List<FormItem> GetAllChildItem()
        {
            // Visits the merged area row by row; a main cell at row 2, column 3 with
            // ContiansAddRow 1 and ContiansAddColumn 2 returns (2,4), (2,5), (3,3), (3,4), (3,5),
            // skips positions past the form's bounds, and returns an empty list when the cell is
            // not merged.
            var childItems = new System.Collections.Generic.List<FormItem>();

            // The check and the add use realrow and realcol, so each covered cell in the merged
            // area is added once.
            if ((ContiansAddColumn > 0 || ContiansAddRow > 0) && _itemForm != null)
            {
                // This loops over the whole merged area and skips the main cell itself.
                for (int row = 0; row <= ContiansAddRow; ++row)
                {
                    for (int col = 0; col <= ContiansAddColumn; ++col)
                    {
                        if (row == 0 && col == 0) continue;
                        int realcol = ColumnId + col;
                        int realrow = RowId + row;
                        //主单元格存在，而且Row小于等于行数，col小于等于列数
                        if (realcol > 0 && realcol <= _itemForm.FormColumnCount && realrow > 0 &&
                            realrow <= _itemForm.FormRowCount)
                        {
                            VerticalContent verticalContent = _itemForm.VerticalContentList[realcol - 1];

                            if (verticalContent != null)
                            {
                                childItems.Add(verticalContent.FormItemList[realrow - 1]);
                            }
                        }
                    }
                }
            }

            return childItems;
        }

        // 销毁单元格
        public void Destroy()
        {
            // Releases only the text cell and drops the reference; the Unity object from
            // CurrentTrans is left as it is.
            if (itemFormCell != null)
            {
                itemFormCell.Destroy();
                itemFormCell = null;
            }
        }

        //清除当前单元格内容
        public void ClearItemFormCellData()
        {
            // Replaces the text data with a fresh ItemFormCellData; the screen changes only when
            // RefreshCellZone next pushes the text.
            cellData.CellFillStr = new ItemFormCellData();
        }

        private void ChangeTextBoldFormat()
        {
            // These flags stop RefreshCellZone from overwriting the property with style defaults,
            // and nothing in this class resets them.
            cellData.IsSetTextBoldFormat = true;
        }

        private void ChangeTextItalicFormat()
        {
            cellData.IsSetTextItalicFormat = true;
        }

        private void ChangeTextColor()
        {
            cellData.IsSetTextColor = true;
        }

        public void ChangeTextProperty(RichTextTagType richTagType)
        {
            // Tag types other than Color, Bold and Italic leave the flags unchanged.
            if (richTagType == RichTextTagType.Color)
            {
                ChangeTextColor();
            }
            else if (richTagType == RichTextTagType.Bold)
            {
                ChangeTextBoldFormat();
            }
            else if (richTagType == RichTextTagType.Italic)
            {
                ChangeTextItalicFormat();
            }
        }


        private bool IsBitLine()
        {
            // True when the form uses a big first parting line and this cell lies in row 1 or is
            // covered by a main cell in row 1.
            return _itemForm.FirstRowPartingLineIsBigSize &&
                   (RowId == 1 || cellData.FatherRow == 1);
        }
    }
}

/*
 * Holds the state of one form cell: its text format data, how many extra columns and rows it
 * extends over, the position of its parent cell, a measured text height and its background
 * Filling. The obsolete background properties keep no state of their own. Each reads or writes
 * through Filling, so they and Filling always agree. Clone builds a separate cell by cloning the
 * text data and the Filling and copying the value fields.
 */
using System;
using PriviZo.DataProvider.DataConvert;
using UnityEngine;

namespace PriviZo.Form
{
    /// <summary>
    /// 单元格数据
    /// </summary>
    public class CellData:ICloneable
    {
        /// <summary>
        /// 单元格中字符串的格式，包括颜色，是否斜体
        /// </summary>
        public ItemFormCellData CellFillStr { get; set; }

        /// <summary>
        /// 该CELL展开后扩展的最大列数
        /// </summary>
        public int ContiansAddColumn { get; set; }
        /// <summary>
        /// 该CELL展开后扩展的最大行数
        /// </summary>
        public int ContiansAddRow { get; set; }

        /// <summary>
        /// 是否设置背景颜色
        /// </summary>
        [RegardlessAttribute]
        [Obsolete("Please use Filling.fillingType replace.")]
        public bool IsSetColor
        {
            // True only while Filling.fillingType is Color. Like every obsolete wrapper here it
            // dereferences Filling, so Filling must be non-null.
            get
            {
                return this.Filling.fillingType == FillingType.Color;
            }
            set
            {
                // Assigning false changes nothing, so the fill stays Color until another type is
                // set through Filling.
                if (value)
                {
                    this.Filling.fillingType = FillingType.Color;
                }
            }
        }
        /// <summary>
        /// 背景颜色
        /// </summary>
        [RegardlessAttribute]
        [Obsolete("Please use Filling.color replace.")]
        public Color ShowColor
        {
            get
            {
                // Filling.color is a Color32, so a value set here is clamped and rounded to byte
                // steps: setting red to 0.5 stores 128, which reads back as about 0.502.
                return this.Filling.color;
            }
            set
            {
                this.Filling.color = value;
            }
        }

        /// <summary>
        /// 图片路径
        /// </summary>
        [RegardlessAttribute]
        [Obsolete("Please use Filling.texture replace.")]
        public string ShowImagePath
        {
            get { return this.Filling.texture.path; }
            set { this.Filling.texture.path = value; }
        }
        /// <summary>
        /// 透明度
        /// </summary>
        [RegardlessAttribute]
        [Obsolete("Please use Filling.alpha replace.")]
        public float Alpha
        {
            // Filling.alpha is a separate field from the alpha channel of Filling.color.
            get { return this.Filling.alpha; }
            set { this.Filling.alpha = value; }
        }

        /// <summary>
        /// 选择区域内的cell是否全选了
        /// </summary>
        [RegardlessAttribute]
        [Obsolete("Please use Filling.fillingType replace.")]
        public bool IsFullFill
        {
            get
            {
                // True only while fillingType is None. Assigning false leaves the type unchanged.
                return this.Filling.fillingType == FillingType.None;
            }
            set
            {
                if (value)
                {
                    this.Filling.fillingType = FillingType.None;
                }
            }
        }

        public Filling Filling { get; set; }

        /// <summary>
        /// 是否有设置某些文字为粗体
        /// </summary>
        public bool IsSetTextBoldFormat { get; set; }

        /// <summary>
        /// 是否有设置某些文字为斜体
        /// </summary>
        public bool IsSetTextItalicFormat { get; set; }

        /// <summary>
        /// 是否有设置某些文字的颜色
        /// </summary>
        public bool IsSetTextColor { get; set; }

        /// <summary>
        /// 父单元格行数
        /// </summary>
        public int FatherRow { get; set; }
        /// <summary>
        /// 父单元格列数
        /// </summary>
        public int FatheCol { get; set; }
        /// <summary>
        /// 改单元格的文本高度，但由于文字格式排除而造成多出一段距离，所以在行高从新计算的时候修正高度
        /// </summary>
        public float CellTextHeight { get; set; }

        /// <summary>
        /// 初始化
        /// </summary>
        public CellData()
        {
            // Both reference members start as new objects, so a new cell's Filling is a Color fill
            // of white with zero color alpha and an alpha of 1.
            CellFillStr = new ItemFormCellData();
            ContiansAddColumn = 0;
            ContiansAddRow = 0;
            IsSetTextBoldFormat = false;
            IsSetTextItalicFormat = false;
            IsSetTextColor = false;
            FatherRow = 0;
            FatheCol = 0;
            CellTextHeight = 0;
            Filling = new Filling();
        }

        /// <summary>
        /// The background copy comes from Filling.Clone, which also clones its gradient and
        /// texture, so editing the copy's background leaves this cell unchanged.
        /// </summary>
        public object Clone()
        {
            var data = new CellData();
            // A null CellFillStr is not carried over. The copy keeps the new ItemFormCellData its
            // constructor made.
            if (CellFillStr != null)
            {
                data.CellFillStr = CellFillStr.Clone() as ItemFormCellData;
            }

            data.CellTextHeight = this.CellTextHeight;
            data.ContiansAddColumn = this.ContiansAddColumn;
            data.ContiansAddRow = this.ContiansAddRow;
            data.FatheCol = this.FatheCol;
            data.FatherRow = this.FatherRow;
            data.IsSetTextBoldFormat = this.IsSetTextBoldFormat;
            data.IsSetTextColor = this.IsSetTextColor;
            data.IsSetTextItalicFormat = this.IsSetTextItalicFormat;
            // A null Filling does carry over, which leaves the copy's Filling null.
            data.Filling = this.Filling == null ? null : this.Filling.Clone() as Filling;
            return data;
        }
    }
}

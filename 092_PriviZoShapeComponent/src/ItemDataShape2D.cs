/*
 * Holds the editable data of one 2D shape item: its basic shape type and group, line and fill
 * data, SVG document text, hyperlink, screenshot resource id, a vector and the applied style id.
 * The IItemDataShape2D members are aliases. Position, Rotation, Scale, Width and Height read and
 * write the LocalPosition, LocalRotation, LocalScale, Width and Height inherited from BaseData.
 * The shape members read and write the properties declared above. Writing through either name
 * therefore changes the same storage. ForwardAdapt and BackwardAdapt only run the base versions.
 */
using UnityEngine;
using UnityEngine.Events;

namespace PriviZo.ShapeComponent
{
    public class   ItemDataShape2D : PriviZo.DataProvider.BaseData.BaseData, IItemDataShape2D
    {
        /// <summary>
        /// 当前的形状
        /// </summary>
        public ShapeBasicType CurrentShape { get; set; }

        /// <summary>
        /// 当前的分组
        /// </summary>
        public SVGImporter.ShapeTypeGroup CurrentGroup { get; set; }

        public SVGImporter.Data.LineData LineData { get; set; }
        
        public NSVGImporter.Data.FillData FillData { get; set; }

        public string SvgDoc { get; set; }

        public PriviZo.Hyperlink.IHyperlinkData HyperlinkData { get; set; }
        /// <summary>
        /// 形状内部的截图id
        /// </summary>
        public string resFile = string.Empty;
        /// <summary>
        /// Defaults to (1, 1) for every new instance.
        /// </summary>
        public Vector2 CurrentVector2 = Vector2.one;

        /// <summary>
        /// 当前应用的形状样式
        /// </summary>
        public int shapeStyleId = -1;
        public ItemDataShape2D() { }
        public ItemDataShape2D(SVGImporter.Utils.ISvg asset, SVGImporter.Shape2DProperty Property) { }
        public override void ForwardAdapt()
        {
            base.ForwardAdapt();
        }

        public override void BackwardAdapt()
        {
            base.BackwardAdapt();
        }

        #region IItemDataShape2D

        /// <summary>
        /// Hyper链接
        /// </summary>

        public PriviZo.Hyperlink.IHyperlinkData Hyperlink { get; set; }
        /// <summary>
        /// 移动操作
        /// </summary>      
        public Vector3 Position 
        { 
            // Interface callers get the local position, not a world position.
            get { return LocalPosition; } 
            set { LocalPosition = value; } 
        }

        /// <summary>
        /// 旋转操作
        /// </summary>
        
        public Vector3 Rotation
        {
            get { return LocalRotation;  }
            set { LocalRotation = value; }
        }
        /// <summary>
        /// 缩放操作
        /// </summary>
       
        public Vector3 Scale
        {
            get{ return  LocalScale; }
            set{LocalScale = value; }
        }
        /// <summary>
        /// 宽度
        /// </summary>
        float IItemDataShape2D.Width { get => Width; set => Width = value; }
        /// <summary>
        /// 高度
        /// </summary>
        float IItemDataShape2D.Height { get => Height; set => Height = value; }

        /// <summary>
        /// 形状父分组
        /// </summary>
        public SVGImporter.ShapeTypeGroup ShapeGroup
        {
            // Alias of CurrentGroup; setting either one changes what the other returns.
            get { return CurrentGroup; }
            set { CurrentGroup = value; }
        }
        /// <summary>
        /// 形状类型
        /// </summary>
        public ShapeBasicType ShapeType
        {
            get { return CurrentShape; }
            set { CurrentShape = value; }
        }
        /// <summary>
        /// 线条形状数据
        /// </summary>
        public SVGImporter.Data.LineData ShapeLineData
        {
            // ShapeLineData and ShapeFillData forward to LineData and FillData, so both names
            // always agree.
            get { return LineData; }
            set { LineData = value; }
        }

        public NSVGImporter.Data.FillData ShapeFillData
        {
            get { return FillData; }
            set { FillData = value; }
        }
        #endregion
    }
}

/*
 * Holds the data for one 2D cut shape. Several public properties are second names over the same
 * storage: ShapeGroup and CurrentGroup, ShapeType and CurrentShape, ShapeLineData and LineData,
 * ShapeFillData and FillData. Position, Rotation, Scale, Width and Height pass through to the
 * inherited base values.
 */
using System;
using PriviZo.DataProvider.BaseData;
using PriviZo.ShapeComponent;
using NSVGImporter.Data;
using SVGImporter;
using SVGImporter.Data;
using SVGImporter.Utils;
using UnityEngine;

namespace PriviZo.ItemCut
{
    public class ItemDataShape2D : BaseData, IItemDataShape2D
    {
        /// <summary>
        /// Getter and setter both go through CurrentGroup, so either name reads and writes one
        /// value.
        /// </summary>
        public ShapeTypeGroup ShapeGroup
        {
            get
            {
                return CurrentGroup;
            }
            set
            {
                CurrentGroup = value;
            }
        }

        /// <summary>
        /// Reads and writes go to CurrentShape; there is no separate backing value for ShapeType.
        /// </summary>
        public CutShapeBasicType ShapeType
        {
            get
            {
                return CurrentShape;
            }
            set
            {
                CurrentShape = value;
            }
        }

        public CutShapeBasicType CurrentShape { get; set; }

        public ShapeTypeGroup CurrentGroup { get; set; }
        
        public string resFile = String.Empty;

        /// <summary>
        /// Position, Rotation and Scale keep no state of their own; they read and write the
        /// inherited local transform values.
        /// </summary>
        public Vector3 Position { get=>LocalPosition; set=>LocalPosition=value; }
        public Vector3 Rotation { get=>LocalRotation; set=>LocalRotation=value; }
        public Vector3 Scale { get=>LocalScale; set=>LocalScale=value; }
        public Vector2 CurrentVector2 = Vector2.one;

        public LineData LineData { get; set; }

        /// <summary>
        /// Setting ShapeLineData replaces LineData itself, and ShapeFillData does the same for
        /// FillData.
        /// </summary>
        public LineData ShapeLineData { get=>LineData; set=>LineData=value; }
        public FillData FillData { get; set; }
        public FillData ShapeFillData { get=>FillData; set=>FillData=value; }
        public string SvgDoc { get; set; }

        #region pptFile parse param
       
        /// <summary>
        /// Starts at -1 and keeps that value until it is assigned.
        /// </summary>
        public int shapeStyleId = -1;
        /// <summary>
        /// Explicit interface implementations, reachable only through IItemDataShape2D, forward to
        /// base.Width and base.Height.
        /// </summary>
        float IItemDataShape2D.Width { get => base.Width; set => base.Width = value; }
        float IItemDataShape2D.Height { get => base.Height; set => base.Height = value; }
        #endregion

        public ItemDataShape2D()
        {
        }

        public ItemDataShape2D(ISvg asset, Shape2DProperty Property)
        {
           
        }

        public override void ForwardAdapt()
        {
            base.ForwardAdapt();
        }

        public override void BackwardAdapt()
        {
            base.BackwardAdapt();
        }
    }
}

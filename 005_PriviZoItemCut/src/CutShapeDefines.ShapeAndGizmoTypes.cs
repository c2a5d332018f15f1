using BasicOperation;
using SVGImporter;
using SVGImporter.Data;
using SVGImporter.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using NSVGImporter.Data;

namespace PriviZo.ItemCut
{
    /// <summary>
    /// shape形状类操作接口
    /// </summary>
    public interface IItemShape : IVertexEdit
    {
        //外部调用刷新本条目
        void Fresh();

        ISvg SvgAssets { get; set; }

        Shape2DProperty Property { get; set; }

    }
    /// <summary>
    /// 元件编辑用的坐标轴标识
    /// </summary>
    internal enum GizmoKind
    {
        /// <summary>
        /// None is first, so an unset GizmoKind reads as None.
        /// </summary>
        None,               // 无需轴
        RotateByXAxis,      // X方向坐标轴
        RotateByYAxis,      // Y方向坐标轴
        RotateByZAxis,      // Z方向坐标轴
        Scaleball,          // 缩放点
        MoveStep,
    };
    /// <summary>
    /// 操作轴标识方向
    /// </summary>
    public enum GizmoOpDirection
    {
        /// <summary>
        /// Order is not geometric: LowerCenter sits between UpperRight and LowerLeft. None is last,
        /// so default(GizmoOpDirection) is UpperLeft, not None.
        /// </summary>
        UpperLeft,          // 左上
        UpperCenter,        // 上方
        UpperRight,         // 右上
        LowerCenter,        // 下方
        LowerLeft,          // 左下
        MiddleLeft,         // 左方
        LowerRight,         // 右下
        MiddleRight,        // 右方
        MiddleForward,      // 前方
        MiddleBackward,     // 后方
        None,

    };
    /// <summary>
    /// 元件编辑视图中的坐标轴和标识类
    /// </summary>
    public interface IGizmosDrag
    {
        /// <summary>
        /// The handle being dragged arrives as a GizmoOpDirection, though the parameter is named as
        /// an index.
        /// </summary>
        void OnDrag(Vector3 endpoint, GizmoOpDirection curScaleBallIndex, Vector3 reverseGizmo, Vector3 dragGizmo);
        void BeginDrag(Vector3 mousePosition);
        void OnEndDrag(GizmoOpDirection curScaleBallIndex);
    }
    public enum ImageCutMode
    {
        /// <summary>
        /// None is the zero value; new ItemImgCutData starts in Free.
        /// </summary>
        None,
        Free,
        InProportion,
        ByShape
    }
    /// <summary>
    /// 用于判断元素裁剪区域是什么类型
    /// </summary>
    public enum CutProportionType
    {
        /// <summary>
        /// 不用
        /// </summary>
        None,
        /// <summary>
        /// 按元素本身大小
        /// </summary>
        InOriginImage,
        /// <summary>
        /// 按正方形
        /// </summary>
        InOneByOne,
        /// <summary>
        /// 按照4:3比例
        /// </summary>
        InFourByThree,
        /// <summary>
        /// 按照16:9比例
        /// </summary>
        InSixteenByNine
    }
    //------素材栏中的元素编辑新规范
    public enum ItemContentType
    {
        /// <summary>
        /// 未知
        /// </summary>
        UnKnow,
        /// <summary>
        /// 相机
        /// </summary>
        CAMERA,
        /// <summary>
        /// 文本
        /// </summary>
        TEXT,
        /// <summary>
        /// 图片
        /// </summary>
        IMAGE,
        /// <summary>
        /// 三维模型
        /// </summary>
        MODEL,
        /// <summary>
        /// 视频
        /// </summary>
        VEDIO,
        /// <summary>
        /// 音频
        /// </summary>
        AUDIO,
        /// <summary>
        /// 大背景图片
        /// </summary>
        BACKIMAGE,
        /// <summary>
        /// 习题类型
        /// </summary>
        Exercises,
        /// <summary>
        ///  动画类型
        /// </summary>
        SWF,

        /// <summary>
        ///  语文主题类型
        /// </summary>
        SUBJECTTOOL,

        /// <summary>
        ///  VR视频类型
        /// </summary>
        VRTYPE_VIDEO,
        /// <summary>
        ///  VR课程类型
        /// </summary>
        VRCourse,
        //小卡片类型
        WordCard,
        //回放图片类型
        PlayBackImage,

        /// <summary>
        /// Values are positional; members added before the end would renumber everything after
        /// them.
        /// </summary>
        Graph,

        Table,

        Combo,

        Line,

        //占位符
        Occupying,
        //互动习题
        InteractExercise,
        /// <summary>
        ///  语文主题类型-符号类型
        /// </summary>
        SUBJECTSYMBOL,
        /// <summary>
        ///  知识卡片类型
        /// </summary>
        KNOWLEDGECARDS,
        /// <summary>
        ///  svg形状类型
        /// </summary>
        SVG2DSHAPE,
        /// <summary>
        ///  图表类型
        /// </summary>
        Chart,
        /// <summary>
        /// 图片墙
        /// </summary>
        PhotoWall,
        /// <summary>
        /// 工具模版
        /// </summary>
        TOOLTEMPLATE,
        /// <summary>
        /// 拖入外部文件
        /// </summary>
        DragExternalFile,
        /// <summary>
        /// 学案填写题
        /// </summary>
        ItemForm
    }

}
namespace PriviZo.ItemCut
{
    /// <summary>
    /// Data a shape is built from; CutShapeModule.CreateShape rejects a null instance or a
    /// ShapeType of none.
    /// </summary>
    public interface IItemDataShape2D
    {
        Vector3 Position
        {
            get;
            set;
        }
        //format : Euler turn
        Vector3 Rotation
        {
            get;
            set;
        }
        Vector3 Scale
        {
            get;
            set;
        }
        float Width
        {
            get;
            set;
        }
        float Height
        {
            get;
            set;
        }
        PriviZo.ItemCut.CutShapeBasicType ShapeType
        {
            get;
            set;
        }
        SVGImporter.Data.LineData ShapeLineData
        {
            get;
            set;
        }
        NSVGImporter.Data.FillData ShapeFillData
        {
            get;
            set;
        }
    }

}
namespace PriviZo.ItemCut
{
    /// <summary>
    /// 鼠标拖拽的方向
    /// </summary>
    public enum eTransfromType
    {
        /// <summary>
        /// Zero value, so an unset field reads as eTransNone.
        /// </summary>
        eTransNone,//如果轴上的控制点会影响其他轴，那么设置这个值。此时无法进行该判断操作
        eTransAxisX,//描述x轴对应的象限坐标系
        eTransAxisY,//描述y轴对应的象限坐标系
        eTransAxisXY
    }
    #region 鼠标线段相交控制代码
    /// <summary>
    /// 鼠标拖拽线段的象限
    /// </summary>
    public enum eQuadrant
    {
        /// <summary>
        /// The none entry takes zero, so the quadrants number as named: First is 1, Secend 2, Third
        /// 3, Forth 4.
        /// </summary>
        eQuadrantNone,
        eQuadrantFirst,
        eQuadrantSecend,
        eQuadrantThird,
        eQuadrantForth
    }

    /// <summary>
    /// 线段拖拉插入首先提供插入的区间
    /// </summary>
    public interface IShapeInsertDrag
    {
        /// <summary>
        /// Begin gets the starting point, OnDrag the current end point, and OnMouseClick the
        /// insertion point.
        /// </summary>
        void OnBeginDrag(Vector3 startpoint);
        void OnEndDrag();
        void OnDrag(Vector3 endPoint);
        void OnMouseClick(Vector3 insertpoint);
    }

    //--------------背景渐变色--------------------//

    /// <summary>
    /// shape形状类中渐变色状态
    /// </summary>
    public enum Shape2DFillType
    {
        /// <summary>
        /// None is zero, so an unset fill type reads as None.
        /// </summary>
        None,
        PureColor,      // 纯色不渐变
        GradientColor,  // 渐变色
        Backolor,       // 模糊背景
        Text2DFill,     // 一般文本的颜色变化
    }

    #endregion
}

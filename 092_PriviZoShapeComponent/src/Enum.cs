using UnityEngine;

namespace PriviZo.ShapeComponent {
    #region DataObject
    /// <summary>
    /// 应用中物体的类型
    /// </summary>
    public enum ObjectKind {
        None,
        Vedio,
        Audio,
        Image,
        Text,
        Model,
        /// <summary>
        /// Only one such object exists per document, and it must never be copied.
        /// </summary>
        BackImage,//文档独一份的，不可拷贝
    }

    /// <summary>
    /// 白板中形状的基本类型
    /// </summary>
    public enum ShapeBasicType {
        /// <summary>
        /// Returned when a presentation shape name has no match. The values after it follow
        /// declaration order, so inserting a new member shifts every later value.
        /// </summary>
        none = 0,
                 //线形
        line,//直线
        /// <summary>
        /// Both arrow types are treated as line shapes: the factory sets only arrow ends for them.
        /// </summary>
        arrow,//箭头
        doubleArrow,//双箭头

        //1.矩形
        rectangle,//长方形
        roundedRectangle,//圆角矩形
        rectangle_CutOneSide,//一角矩形
        rectangle_CutIpsilateral,//同侧矩形
        rectangle_CutAcrossSide,//对角矩形

        //2.圆角矩形
        roundedRectangle_Single1,//单角1
        roundedRectangle_Single2,//单角2
        roundedRectangle_Ipsilateral,//同侧
        roundedRectangle_Across,//对角

        //3.椭圆
        ellipse,
        //4.三角形
        triangle_Isosceles,//等腰
        triangle_Right,//直角

        //5.平行四边形
        parallelogram,

        //6.梯形
        trapezoid,

        //7.菱形
        rhombus,

        //8.正五边形
        regularPentagon,

        //9.六边形
        hexagon,

        //10.七边形
        heptagon,

        //11.八边形
        octagon,

        //12，十边形
        decagon,

        //十二边形
        dodecagon,

        //花括号
        doubleBrace,
        doubleBrace_Big,

        //方括号
        leftSquareBracket,
        rightSquareBracket,

        //大括号
        leftBrace,
        rightBrace,

        //箭头
        arrow_right,
        arrow_left,
        arrow_Up,
        arrow_Down,


        //基本数学符号
        plusSign,//加号
        minus,//减号
        productSign,//乘积号
        divisionSign,//除号
        equalSign,//等号
        unequalSign,//不等号

        //流程图
        flowDiagram_Begin,//始端和终端
        flowDiagram_Decision,//判定
        flowDiagram_Process,//过程

        //星星
        star_Boom8pt,//4边8点
        star_Boom14pt,//14边
        star_Cross,//十字
        star_FivePoint,//五角星
        star_SixPoint,//六角星
        star_EightPoint,//八角星

        //气泡
        bubble_Rectangle,//方形
        bubble_RoundedRectangle,//圆角方形
        bubble_ellipse,//椭圆
        bubble_Cloud,//云朵

        // The editor's line kinds (ShapeMenuBar.IsLineShape) and its docx shapes (DragCreateShape), after the rest so
        // that no earlier value moves.
        CurveLine,
        BrokenLine,
        Bend,
        SectionArrow,
        FreeCurve,
        ThreeSquareU,
        TipS,
        ThreeArrowTag,
        GeneralFresh,
        ProfessionFresh,
        CurveLeftUp,
        RollInside,
        Branch,
        Bubble
    }

    public enum Shape2DFillType {
        None,//无填充
        PureColor,//纯色
        GradientColor,//渐变
        Backolor,//背景
        Text2DFill,//材质填充
    }
    #endregion

    #region 鼠标形状
    public enum ShapeCursorType {
        None = 0,
        TextCrossLine = 1,
        TextHorizontal = 2,
        TextVertical = 3,
        ScaleHorizontal = 4,
        ScaleVertical = 5,
        CursorArrow = 6,
        FormatBrushAllText = 7,
        FormatBurshPartText = 8,
        GizmosMouseCursor = 9,
        GizmosDirection1 = 10,
        GizmosDirection2 = 11,
        GizmosDirection3 = 12,
        GizmosDirection4 = 13,
        GizmosDirection5 = 14,
        GizmosRotate = 15,
        GizmosForbid = 16,
        InputText_H = 17,
        InputText_V = 18,
        InputText_Drag = 19,
        InputText_Forbid = 20,
        InputText_UI_H = 21,
        InputText_UI_V = 22,
        MouseCrossItemButton = 23,
        MouseHandButton = 24,
        MouseNCtrlCursor = 25,
        ChartControl = 26,
        BanAutoback = 27
    }
    #endregion

    #region ShapeTransForm
    /// <summary>
    /// 象限
    /// </summary>
    public enum eQuadrant {
        eQuadrantNone = 0,
        eQuadrantFirst,
        eQuadrantSecend,
        eQuadrantThird,
        eQuadrantForth,
    }
    /// <summary>
    /// 变换类型
    /// </summary>
    public enum eTransfromType {
        eTransNone = 0,
        eTransAxisX,
        eTransAxisY,
        eTransAxisXY,
    }
    #endregion

    #region GizmoOp
    internal enum GizmoKind {
        None = 0,
        RotateByXAxis = 1,
        RotateByYAxis = 2,
        RotateByZAxis = 3,
        Scaleball = 4,
        MoveStep = 5
    }
    /// <summary>
    /// The order here sets the numeric value of each handle, so reordering changes any stored or
    /// compared index.
    /// </summary>
    public enum GizmoOpDirection {
        UpperLeft,//左上方向的缩放球
        UpperCenter,//正上方
        UpperRight,//右上方
        LowerCenter,//正下方
        LowerLeft,//左下
        MiddleLeft,//正左方
        LowerRight,//右下
        MiddleRight,//正右方
        MiddleForward,//外延
        /// <summary>
        /// Shrinks inward until only the frame is left.
        /// </summary>
        MiddleBackward,//内延，向里边缩，仅剩框
        None
    }
    #endregion
}

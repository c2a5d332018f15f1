/*
 * Defines two enums used across the cut module: the cursor styles the edit layer can switch to,
 * and the catalogue of basic shapes an item can be drawn or cut as. Neither enum sets explicit
 * values, so each member's integer is its position counted from zero. Inserting or reordering
 * members therefore shifts every later value, which matters wherever these are cast to int or
 * saved. CutShapeModule refuses to build a shape from data whose type is none, and ItemImgCutData
 * starts every image with rectangle.
 */
namespace PriviZo.ItemCut
{
    /// <summary>
    /// 编辑层鼠标样式的总定义集合
    /// </summary>
    public enum ShapeCursorType
    {
        /// <summary>
        /// As the first member this is value zero, so it is also what an unassigned ShapeCursorType
        /// field holds.
        /// </summary>
        None,                                       // 空状态(随便设置的默认值)
        TextCrossLine,                              // 光标状态（普通）
        TextHorizontal,                             // 光标状态（横向）
        TextVertical,                               // 光标状态（纵向）
        ScaleHorizontal,                            // 收缩状态
        ScaleVertical,                              // 收缩状态
        CursorArrow,                                // 箭头状态
        FormatBrushAllText,                         // 格式刷文本整体
        FormatBurshPartText,                        // 使用格式刷状态下
        GizmosMouseCursor,                          // 元件编辑-手掌型
        GizmosDirection1,                           // 元件编辑-方向1
        GizmosDirection2,                           // 元件编辑-方向2
        GizmosDirection3,                           // 元件编辑-方向3
        GizmosDirection4,                           // 元件编辑-方向4
        GizmosDirection5,                           // 元件编辑-方向5
        GizmosRotate,                               // 元件编辑-旋转
        GizmosForbid,                               // 元件编辑-禁止符号
        InputText_H,
        InputText_V,
        InputText_Drag,
        InputText_Forbid,
        InputText_UI_H,
        InputText_UI_V,
        MouseCrossItemButton,                       // item按钮上十字架
        MouseHandButton,                            // item按钮上手掌
        MouseNCtrlCursor,                           // 元件编辑-多选态（未按住ctrl）
        ChartControl,                               // 有增删图形控制
        BanAutoback,                                //禁止鼠标自动变回箭头
    }

    /// <summary>
    /// 基础形状类型
    /// </summary>
    public enum CutShapeBasicType
    {
        /// <summary>
        /// Value zero and the default of any unassigned CutShapeBasicType; the data-based
        /// CreateShape logs an error and returns null when it sees it.
        /// </summary>
        none,
        line,
        arrow,
        doubleArrow,
        /// <summary>
        /// ItemImgCutData's constructor picks this as the initial CutShapeId.
        /// </summary>
        rectangle,
        roundedRectangle,
        rectangle_CutOneSide,
        rectangle_CutIpsilateral,
        rectangle_CutAcrossSide,
        roundedRectangle_Single1,
        roundedRectangle_Single2,
        roundedRectangle_Ipsilateral,
        roundedRectangle_Across,
        ellipse,
        triangle_Isosceles,
        triangle_Right,
        parallelogram,
        trapezoid,
        rhombus,
        regularPentagon,
        hexagon,
        heptagon,
        octagon,
        decagon,
        dodecagon,
        doubleBrace,
        doubleBrace_Big,
        leftSquareBracket,
        rightSquareBracket,
        leftBrace,
        rightBrace,
        arrow_right,
        arrow_left,
        arrow_Up,
        arrow_Down,
        plusSign,
        minus,
        productSign,
        divisionSign,
        equalSign,
        unequalSign,
        flowDiagram_Begin,
        flowDiagram_Decision,
        flowDiagram_Process,
        star_Boom8pt,
        star_Boom14pt,
        star_Cross,
        star_FivePoint,
        star_SixPoint,
        star_EightPoint,
        bubble_Rectangle,
        bubble_RoundedRectangle,
        bubble_ellipse,
        bubble_Cloud,
    }
}

using UnityEngine;

namespace EltaTix.CursorSystem
{
    /// <summary>
    /// Editor styles come first, then OS styles, with Undefined after every other style.
    /// </summary>
    public enum CursorStyle
    {
        Normal,//正常状态的鼠标

        #region 编辑器鼠标

        Arrow,//箭头，

        Cross,//ppt旋转框里的中间旋转控件，

        Cross_big,//作为插图呈现，增大了“十”字鼠标

        FarNear,//放大及缩小图标

        Far,//放大镜 加号

        Near,//放大镜 减号

        Inverted_Cross,//倒“十”字鼠标

        Rotate,//旋转光标

        Rotate_Anti_Clock,//逆时针旋转光标
        Rotate_Clockwise,//顺时针旋转光标

        Rotate_Hori,//水平旋转

        Rotate_Hori_Up,//水平反转光标

        Rotate_Vert,//垂直旋转光标

        Rotate_Vert_Up,//垂直反转光标

        Rotate_Vert_Down,//垂直反转光标

        Size_NS,//上下光标

        Size_NWSE,//左上右下光标 左上

        Size_WE,//左右箭头光标

        SizeAll,//四向箭头光标

        /// <summary>
        /// The spelling Szie is part of the member name, and code that refers to it uses that
        /// spelling.
        /// </summary>
        Szie_NESW,//左上右下 右上

        Drag_Arrow,//顺时针方向箭头光标

        Input_H,//横向图标

        Input_V,

        Split_Line_H,//水平分离光标

        Split_Line_V,//垂直分离光标

        Hand,//放映状态时使用的手指光标

        #endregion

        #region 操作系统鼠标样式
        OS_Ibeam,
        OS_Wait,
        OS_Cross,
        OS_Uparrow,
        OS_SizeNWSE,//左上右下光标 左上
        OS_SzieNESW,//左上右下 右上
        OS_SizeWE,//左右箭头光标
        OS_SizeNS,//上下光标
        OS_SizeAll,//四向箭头光标
        OS_No,//斜线圆
        OS_Hand,//手指
        OS_Appstarting,
        OS_Helper,
        #endregion

        Undefined
    }

    /// <summary>
    /// The out parameter must be assigned on every path, as C# requires for out.
    /// </summary>
    public delegate bool CursorAction(out CursorStyle cursorStyle);

    /// <summary>
    /// This is a value type, so changing a copy never changes the stored entry.
    /// </summary>
    public struct CursorInfo
    {
        public CursorStyle cursorStyle;//鼠标样式

        public GameObject bindObj;//绑定的物体，用于射线检测时的判断

        //优先级，值越大越高（不是所有数值都会涉及），显示的时候选择优先级高的鼠标样式来显示
        //默认为0
        public int priority;

        //进入的特殊操作，指示CursorManager需要进行的操作，通常是在虚拟现实中有些鼠标样式来源于射线检测到的值
        public CursorAction enterUIAction;
    }

    /// <summary>
    /// These values match the Win32 IDC_* cursor resource IDs. They are integers, despite the enum
    /// name.
    /// </summary>
    public enum LPCSTR
    {
        IDC_ARROW = 32512,
        IDC_IBEAM = 32513,
        IDC_WAIT = 32514,
        IDC_CROSS = 32515,
        IDC_UPARROW = 32516,
        IDC_SIZE = 32640,
        IDC_ICON = 32641,
        IDC_SIZENWSE = 32642,
        IDC_SIZENESW = 32643,
        IDC_SIZEWE = 32644,
        IDC_SIZENS = 32645,
        IDC_SIZEALL = 32646,
        IDC_NO = 32648,
        IDC_HAND = 32649,
        IDC_APPSTARTING = 32650,
        IDC_HELP = 32651,
    }
}

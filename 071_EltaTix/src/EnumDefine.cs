/*
 * Shared value types with no behaviour: a Win32 interop struct, enums for launcher and window
 * messages, keys, layout, UI states, scaling directions and file marks, a struct bundling one
 * colour-menu item's text, icons, flags and mouse callbacks, and a delegate that opens a dialog at
 * an anchor point. Several enums pin explicit numbers, so those values must stay stable wherever
 * they cross a process or are stored.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Matches the Win32 SHFILEINFO layout; it is declared outside the namespace, and both strings are
/// fixed inline buffers of 260 and 80 characters, so longer text is cut when marshalled.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
public struct SHFILEINFO
{
    public IntPtr hIcon;
    public int iIcon;
    public uint dwAttributes;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
    public string szDisplayName;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
    public string szTypeName;
}

namespace EltaTix
{
    /// <summary>
    /// 摘要:
    ///     用于EditorLayout传参，区分是从左右哪个边开始插入的。
    /// </summary>
    public enum LeftRight{
        Left,
        Right
    }

    /// <summary>
    /// Key kinds for window key-down messages; None marks a key that is not handled.
    /// </summary>
    internal enum MsgKyeDownType {
        None,
        VKEnter,
        VKLeft,
        VKRight,
        VKUp,
        VKDown,
    }


    public enum BatchOperationResult
    {
        Compeleted,
        Cancel
    }

    /// <summary>
    /// None is -1, so the enum's default value 0 is China, not None.
    /// </summary>
    public enum ResourceType
    {
        None = -1,
        China = 0,
    }

    /// <summary>
    /// Launcher send codes occupy 100–103 and post codes 200–202, so the two sets never share a
    /// value.
    /// </summary>
    public enum LauncherSendMessageType
    {
        UnKnown = 100,
        AppInit = 101,
        GetFileMsg = 102,
        Todo = 103,

    }

    /// <summary>
    /// No member is 0, so an unset CameraType field is neither TYPE_NONE nor TYPE_RPGCAM.
    /// </summary>
    public enum CameraType {
        TYPE_NONE = -1,
        TYPE_RPGCAM = 1,
    }


    public enum LauncherPostMessageType
    {
        AppStart = 200,
        ModuleInit = 201,
        InterfaceLoad = 202,

    }

    public enum CurrentRecenetlyFileType
    {
        None,
        HasUselessRecords,//没有最近打开包含无关文件
        UselessRecords, //全是无关文件
        UselessBackups, //无关backup文件
        NoUselessRecords //没有无关文件
    }

    public enum EAIState
    {
        None,
        Show,
        Edit,
        Hide,
        Exit
    }

    /// <summary>
    /// A gradient given by its two end colours.
    /// </summary>
    public struct GradientColor
    {
        public Color32 color1, color2;
    }

    /// <summary>
    /// Describes one colour-menu entry; onMouseEnter returns the dialog it opens, while exit and
    /// click take no arguments.
    /// </summary>
    public struct ColorItemResources
    {
        public string content;
        public string MultiLanguageKey;
        public Sprite normalIcon;
        public Sprite disableIcon;
        public bool showSplitLine;
        public bool haveExtendPanel;
        public bool ancorPrev;
        public bool interactable;
        public ColorEditEnterAction onMouseEnter;
        public Action onMouseExit;
        public Action onMouseClick;
    }

    public enum CommonColorInfoType
    {
        None,
        Color,
        Alpha,
        Gradient,
    }

    /// <summary>
    /// Opens a colour-edit dialog placed at the given anchor and returns it.
    /// </summary>
    public delegate DlgBase ColorEditEnterAction(Vector2 anchorPosition);

    /// <summary>
    /// 摘要:
    ///     用于标记文件
    /// </summary>
    internal enum FileMarkType
    {
        /// <summary>
        ///     表示1星
        /// </summary>
        Star1,
        /// <summary>
        ///     表示2星
        /// </summary>
        Star2,
        /// <summary>
        ///     表示3星
        /// </summary>
        Star3,
        /// <summary>
        ///     表示4星
        /// </summary>
        Star4,
        /// <summary>
        ///     表示5星
        /// </summary>
        Star5,
        /// <summary>
        ///     表示6星
        /// </summary>
        Star6,
        /// <summary>
        ///     表示7星
        /// </summary>
        Star7,
        /// <summary>
        ///     表示心形1
        /// </summary>
        Heart1,
        /// <summary>
        ///     表示心形2
        /// </summary>
        Heart2,
        /// <summary>
        ///     表示心形3
        /// </summary>
        Heart3,
        /// <summary>
        ///     表示心形4
        /// </summary>
        Heart4,
        /// <summary>
        ///     表示心形5
        /// </summary>
        Heart5,
        /// <summary>
        ///     表示心形6
        /// </summary>
        Heart6,
        /// <summary>
        ///     表示心形7
        /// </summary>
        Heart7,
        /// <summary>
        ///     表示标记1
        /// </summary>
        Flag1,
        /// <summary>
        ///     表示标记2
        /// </summary>
        Flag2,
        /// <summary>
        ///     表示标记3
        /// </summary>
        Flag3,
        /// <summary>
        ///     表示标记4
        /// </summary>
        Flag4,
        /// <summary>
        ///     表示标记5
        /// </summary>
        Flag5,
        /// <summary>
        ///     表示标记6
        /// </summary>
        Flag6,
        /// <summary>
        ///     表示标记7
        /// </summary>
        Flag7
    }

    public enum DateType
    {
        Hour,
        Minute,
        Second
    }

    public enum PageChangeTrackType
    {
        Page,
        File,
        Scene,
        Track,
        PPTParse,
        Apply,
        Cancel,
    }

    /// <summary>
    /// Values run from 0 in order: MsgReqThumbnail is 0 and MsgBuryPointFontMinus is 16.
    /// </summary>
    internal enum MsgType
    {
        MsgReqThumbnail,//请求缩略图回复c#
        MsgWindowClose,
        MsgBtnBrush,
        MsgBtnSlideBlack,
        MsgBtnSwitchMonitor,
        MsgBtnTaskBar,
        MsgBigLayoutBtnDown, //大布局模式
        MsgSmallLayoutBtnDown,//小布局模式
        MsgItemSelected,//选择缩略图
        MsgWndKeyDown,
        MsgBtnPreDown,
        MsgBtnNextDown,
        //埋点相关
        MsgBuryPointRestartTime,//设置埋点时间
        MsgBuryPointPauseTime,//暂停埋点时间
        MsgBuryPointContinueTime,//继续埋点时间
        MsgBuryPointFontPlus,//点击增加字体大小
        MsgBuryPointFontMinus,//点击减小字体大小
        /// <summary>
        /// The only code outside 0–19; the next member resets the counter.
        /// </summary>
        MsgBuryPoint=200,//埋点数据
        /// <summary>
        /// Set to 17 to continue right after MsgBuryPointFontMinus (16), so MsgMenuNextPage is 18
        /// and MsgMenuPlayOver is 19.
        /// </summary>
        MsgMenuPrePage = 17,
        MsgMenuNextPage,
        MsgMenuPlayOver
    }

    internal enum RichTextChangeCaseType
    {
        SentenceInitialUpper,
        SentenceLower,
        SentenceUpper,
        WordInitialUpper,
        CaseSwitch// 大小写切换     
    }

    /// <summary>
    /// Values 1–8 are the four edges and four corners; 0 means no handle and 9 means moving the
    /// whole area.
    /// </summary>
    public enum ScaleDirection : int
    {
        none=0,
        Left=1,
        Top=2,
        Right=3,
        Bottom=4,
        LeftAndTop=5,
        RightAndTop=6,
        LeftAndBottom=7,
        RightAndBottom=8,
        MoveArea=9,
    }
}

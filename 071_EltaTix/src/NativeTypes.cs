/*
 * Declares managed mirrors of Win32 data: folder-browse parameters and their callback, a
 * WM_COPYDATA payload, COM initialization flags, system cursor IDs, shell file-info flags and a
 * rectangle. Two internal enums number media and resource kinds. Struct fields use C#'s default
 * sequential layout, so declaration order is the order used when they are marshaled.
 */
using System;

/// <summary>
/// 目录浏览回调
/// </summary>
public delegate int BrowseCallbackProc(IntPtr hwnd, uint uMsg, uint lParam, IntPtr lpData);

/// <summary>
/// 目录浏览参数
/// </summary>
public struct BrowseInfo
{
    /// <summary>
    /// Field order is the marshaled layout; reordering these fields changes what native code reads.
    /// </summary>
    public IntPtr hWndOwner;
    public IntPtr pidlRoot;
    public IntPtr pszDisplayName;
    public IntPtr lpszTitle;
    public int    ulFlags;
    public IntPtr lpfn;
    public IntPtr lParam;
    public int    iImage;
}

/// <summary>
/// 进程间数据传递结构
/// </summary>
public struct COPYDATASTRUCT
{
    public IntPtr dwData;
    /// <summary>
    /// Byte length of the buffer that lpData points to.
    /// </summary>
    public int    cbData;
    public IntPtr lpData;
}

/// <summary>
/// COM 初始化方式
/// </summary>
public enum CoInit : int
{
    /// <summary>
    /// MultiThreaded is 0, so it means no apartment flag is set; the other values are single bits
    /// that can be combined.
    /// </summary>
    MultiThreaded     = 0,
    ApartmentThreaded = 2,
    DisableOLE1DDE    = 4,
    SpeedOverMemory   = 8,
}

/// <summary>
/// 系统光标ID
/// </summary>
public enum ECursor : int
{
    IDC_ARROW       = 32512,
    IDC_IBEAM       = 32513,
    IDC_WAIT        = 32514,
    IDC_CROSS       = 32515,
    IDC_UPARROW     = 32516,
    IDC_SIZE        = 32640,
    IDC_ICON        = 32641,
    IDC_SIZENWSE    = 32642,
    IDC_SIZENESW    = 32643,
    IDC_SIZEWE      = 32644,
    IDC_SIZENS      = 32645,
    IDC_SIZEALL     = 32646,
    IDC_NO          = 32648,
    IDC_HAND        = 32649,
    IDC_APPSTARTING = 32650,
    IDC_HELP        = 32651,
}

/// <summary>
/// 文件信息获取标志
/// </summary>
public enum FileInfoFlags : uint
{
    SHGFI_ICON              = 256u,
    SHGFI_DISPLAYNAME       = 512u,
    SHGFI_TYPENAME          = 1024u,
    SHGFI_ATTRIBUTES        = 2048u,
    SHGFI_ICONLOCATION      = 4096u,
    SHGFI_EXETYPE           = 8192u,
    SHGFI_SYSICONINDEX      = 16384u,
    SHGFI_LINKOVERLAY       = 32768u,
    SHGFI_SELECTED          = 65536u,
    SHGFI_ATTR_SPECIFIED    = 131072u,
    /// <summary>
    /// SHGFI_LARGEICON is 0, so it applies when no size flag is set and cannot be detected with a
    /// bitwise test.
    /// </summary>
    SHGFI_LARGEICON         = 0u,
    SHGFI_SMALLICON         = 1u,
    SHGFI_OPENICON          = 2u,
    SHGFI_SHELLICONSIZE     = 4u,
    SHGFI_PIDL              = 8u,
    SHGFI_USEFILEATTRIBUTES = 16u,
    SHGFI_ADDOVERLAYS       = 32u,
    SHGFI_OVERLAYINDEX      = 64u,
}

/// <summary>
/// 媒体类型
/// </summary>
internal enum MediaType : int
{
    /// <summary>
    /// Values are assigned explicitly, so adding or reordering members does not shift them.
    /// </summary>
    CustomUrl    = 70,
    Swf          = 71,
    SubjectTool  = 72,
    Ndr_Wordcard = 73,
    Ndr_Execurise = 74,
}

/// <summary>
/// 资源类型
/// </summary>
internal enum NdrType : int
{
    CustomUrl  = 1,
    Swf        = 2,
    WordCard   = 3,
    CoursePlay = 4,
}

/// <summary>
/// 矩形区域
/// </summary>
public struct RECT
{
    /// <summary>
    /// Edge coordinates, not a size: width is right minus left, e.g. left 10 and right 110 give
    /// 100.
    /// </summary>
    public int left;
    public int top;
    public int right;
    public int bottom;
}

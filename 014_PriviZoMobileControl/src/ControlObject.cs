using System.Collections.Generic;

namespace PriviZo.MobileControl
{
    /// <summary>
    /// 传图object
    /// </summary>
    public class ImageTransferObject : BaseParamObject
    {
        /// <summary>
        /// fileid
        /// </summary>
        public string fileid { get; set; }

        /// <summary>
        /// 图片路径
        /// </summary>
        public string file { get; set; }
    }

    /// <summary>
    /// 传图object
    /// </summary>
    public class RootImageListObject : BaseParamObject
    {
        /// <summary>
        /// 图片object的list
        /// </summary>
        public List<ImageTransferObject> images { get; set; }
    }

    /// <summary>
    /// 设置笔数据
    /// </summary>
    public class MobileBrush : BaseParamObject
    {
        /// <summary>
        /// 操作类型
        /// </summary>
        public string oper { get; set; }

        /// <summary>
        /// 操作参数对应值
        /// </summary>
        public string value { get; set; }
    }

    /// <summary>
    /// Cursor对象之属性
    /// </summary>
    public class MouseCursorObject : BaseParamObject
    {
        /// <summary>
        /// 一般指针
        /// </summary>
        public string normal { get; set; }

        /// <summary>
        /// 手形
        /// </summary>
        public string hand { get; set; }

        /// <summary>
        /// I形
        /// </summary>
        public string ibeam { get; set; }

        /// <summary>
        /// 禁止符
        /// </summary>
        public string no { get; set; }

        /// <summary>
        /// 四向
        /// </summary>
        public string sizeall { get; set; }

        /// <summary>
        /// 双向斜箭头(斜向右)
        /// </summary>
        public string sizenesw { get; set; }

        /// <summary>
        /// 双向斜箭头(斜向左)
        /// </summary>
        public string sizenwse { get; set; }

        /// <summary>
        /// 双向垂直箭头
        /// </summary>
        public string sizens { get; set; }

        /// <summary>
        /// 双向水平箭头
        /// </summary>
        public string sizewe { get; set; }

        /// <summary>
        /// 沙漏
        /// </summary>
        public string wait { get; set; }
    }

    /// <summary>
    /// PassThorugh对象
    /// </summary>
    public class PassThroughObject : BaseParamObject
    {
        /// <summary>
        /// 传过去的值
        /// </summary>
        public string value { get; set; }
    }

    /// <summary>
    /// 数据传输Json结构体
    /// </summary>
    public class PPTFiletransfer : BaseParamObject
    {
        /// <summary>
        /// 显示手机界面给手机端返回（二维码，totalpage，页码，excelInfo）
        /// </summary>
        public ResponseMenuPos response_menu_pos { get; set; }
        /// <summary>
        /// Both nested responses are serialized as JSON objects, or as null when left unset.
        /// </summary>
        public ResponseSendCurrentFile response_send_current_file { get; set; }

        public class ResponseMenuPos
        {
            public string QR_code_path { get; set; }

            /// <summary>
            /// Serialized as JSON numbers, for example 0.5, not as strings.
            /// </summary>
            public float show_x { get; set; }

            public float show_y { get; set; }

            public string value { get; set; }
        }

        public class ResponseSendCurrentFile
        {
            public string name { get; set; }
        }
    }

    /// <summary>
    /// PPT的Info对象之属性
    /// </summary>
    public class PPTInfoObject : BaseParamObject
    {
        /// <summary>
        /// ppt名称
        /// </summary>
        public string ppt_name { get; set; }

        /// <summary>
        /// slide总数
        /// </summary>
        public int slide_count { get; set; }

        /// <summary>
        /// 编辑区尺寸
        /// </summary>
        public Size slide_edit_size { get; set; }

        /// <summary>
        /// 播放器区域矩形框
        /// </summary>
        public Rect slide_show_rect { get; set; }

        /// <summary>
        /// 窗口句柄
        /// </summary>
        public wndInfo window { get; set; }

        /// <summary>
        /// 是否需要更新缩略图
        /// </summary>
        public bool isUpdateThumb { get; set; } = true;

        /// <summary>
        /// ppt的宽高
        /// </summary>
        public class Size
        {
            /// <summary>
            /// Lowercase property names become the JSON keys, because serialization uses the names
            /// as written.
            /// </summary>
            public int width { get; set;}

            public int height { get; set; }
        }

        /// <summary>
        /// 矩形框
        /// </summary>
        public class Rect
        {
            public int left { get; set; }

            public int top { get; set; }

            /// <summary>
            /// Right and bottom are edge coordinates, not width and height.
            /// </summary>
            public int right { get; set; }

            public int bottom { get; set; }
        }

        /// <summary>
        /// 窗口句柄
        /// </summary>
        public class wndInfo
        {
            /// <summary>
            /// 编辑窗口句柄
            /// </summary>
            public int edit_wnd { get; set; }

            /// <summary>
            /// 播放窗口句柄
            /// </summary>
            public int play_wnd { get; set; }
        }
    }
};

/*
 * Shared declarations for the slide-parsing code, with no logic of their own: enums for animation
 * speed and kind, chart kinds, office style categories, text layout and file types; value structs
 * for clipping, gradients, shadows and transparency; interfaces for parsers, parse clients, file
 * creators, savers and shape capabilities; and JSON token, type and wrapper declarations with
 * their importer, exporter and factory delegates. IPPTParser and IParseClient form the contract
 * that LOPPTParser and LOParseClient implement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using LitJson;

namespace PriviZo.PPTParse
{
    /// <summary>
    /// Members take 0 to 9 in declaration order. The speed values run from slowest to fastest, and
    /// the two trigger values come after VeryFast.
    /// </summary>
    public enum ActionSpeedType
    {
        None,
        VeryVerySlow, // 非常非常慢
        VerySlow, // 非常慢
        LittleSlow, // 较慢
        Slow, // 慢
        Normal, // 普通
        Fast, // 快
        VeryFast, // 非常快
        NextClick, // 单击时
        NextPage // 播放上页时
    }
    /// <summary>
    /// Custom is 0, so default(AnimType) is Custom.
    /// </summary>
    public enum AnimType
    {
        Custom, // 自定义
        Entrance, // 进入
        Exit, // 退出
        Emphasis, // 强调
        MotionPath, // 动作路径
        OLEAction, // OLE 动作
        MediaCall, // 多媒体调用
    }

    /// <summary>
    /// 要创建的统计图的类型
    /// </summary>
    public enum ChartType
    {
        /// <summary>
        /// None is 0, so default(ChartType) means no chart.
        /// </summary>
        None,
        BarChart, //柱状图
        LineChart, //折线图
        CircleChart, //饼状图
        CircleRingChart, //环形饼状图
    }

    /// <summary>
    /// A default value has is_cut false and both coordinates 0.
    /// </summary>
    public struct ClipContentParam
    {
        /// <summary>
        /// 启用内容裁剪
        /// </summary>
        public bool is_cut;

        /// <summary>
        /// 内容裁剪开始坐标
        /// </summary>
        public float cut_st;

        /// <summary>
        /// 内容裁剪结束坐标
        /// </summary>
        public float cut_end;
    }
    /// <summary>
    /// As a struct it is copied whenever it is read through a property such as
    /// IGraphicInfo.ClipInfo, so a changed field must be written back through the setter.
    /// </summary>
    public struct ClipInfo
    {
        /// <summary>
        /// 形状裁剪数据
        /// </summary>
        public PriviZo.PPTParseRender.RectClipParam clipShape;

        /// <summary>
        /// 形状裁剪类型
        /// </summary>
        public string shapeClipType;

        /// <summary>
        /// 内容裁剪数据
        /// </summary>
        public ClipContentParam clipContent;
    }

    public enum Condition
    {
        InArray, InObject, NotAProperty, Property, Value
    }

    /// <summary>
    /// The internal form takes any object; the public generic form is typed to T.
    /// </summary>
    internal delegate void ExporterFunc(object obj, JsonWriter writer);
    public delegate void ExporterFunc<T>(T obj, JsonWriter writer);

    /// <summary>
    /// Copying this struct copies the list reference, not the list, so copies share the same
    /// gradientPropList.
    /// </summary>
    public struct GradientInfo
    {
        /// <summary>
        /// 渐变类型
        /// </summary>
        public PriviZo.PPTParseRender.GradientType gradient;

        /// <summary>
        /// 角度
        /// </summary>
        public float angle;

        /// <summary>
        /// 中心区域坐标 值区间 0~1 
        /// </summary>
        public Rect centerRect;

        /// <summary>
        /// 渐变色停止点列表
        /// </summary>
        public List<PriviZo.PPTParseRender.GradientProp> gradientPropList;

        /// <summary>
        /// 标题占整体的坐标位置
        /// </summary>
        public Rect titleRect;
    }

    /// <summary>
    /// 二进制数据 可转化描述信息
    /// </summary>
    public interface IBinaryInfo
    {
        /// <summary>
        /// 二进制文件数据 多文件用逗号','分割路径
        /// </summary>
        string BinaryData
        {
            get; set;
        }
    }

    /// <summary>
    /// 图元与描述相关信息接口
    /// </summary>
    public interface IDescInfo
    {
        string DescContent
        {
            get; set;
        }
        string ResPath
        {
            get; set;
        }
    }

    /// <summary>
    /// LOPPTParser.ParseStart calls this with the normalized path and the page index (-1 for the
    /// whole file). The returned record becomes that parser's file data and
    /// ParseClient.CurFileData.
    /// </summary>
    public interface IFileCreator
    {
        SlideFileData CreateFile(string filePath, int parsePageIndex);
    }

    /// <summary>
    /// 图元标准接口
    /// </summary>
    public interface IGraphicInfo
    {
        PriviZo.PPTParseRender.LineInfo LineInfo
        {
            get; set;
        }
        FillInfo FillInfo
        {
            get; set;
        }
        PaddingInfo PaddingInfo
        {
            get; set;
        }
        PriviZo.PPTParseRender.MirrorInfo MirrorInfo
        {
            get; set;
        }

        /// <summary>
        /// Reading this property yields a copy of the ClipInfo struct.
        /// </summary>
        ClipInfo ClipInfo
        {
            get; set;
        }

        ImageEffectInfo ImageEffectInfo
        {
            get; set;
        }
    }
    /// <summary>
    /// 具有链接的 图元类型
    /// </summary>
    public interface IHyperlinker
    {
        HyperlinkInfo HyperlinkInfo
        {
            get; set;
        }
    }

    /// <summary>
    /// Combines the list and dictionary interfaces, so one wrapper can be used as an array or as an
    /// object; the Is properties tell which kind of value it holds.
    /// </summary>
    public interface IJsonWrapper : IList, ICollection, IOrderedDictionary, IDictionary, IEnumerable
    {
        bool IsArray
        {
            get;
        }

        bool IsBoolean
        {
            get;
        }

        bool IsDouble
        {
            get;
        }

        bool IsInt
        {
            get;
        }

        bool IsUint
        {
            get;
        }

        bool IsLong
        {
            get;
        }

        bool IsObject
        {
            get;
        }

        bool IsString
        {
            get;
        }

        bool GetBoolean();
        double GetDouble();
        int GetInt();

        uint GetUint();

        /// <summary>
        /// Pairs with SetJsonType below, which sets the same JsonType value.
        /// </summary>
        JsonType GetJsonType();
        long GetLong();
        string GetString();

        void SetBoolean(bool val);
        void SetDouble(double val);
        void SetInt(int val);

        void SetJsonType(JsonType type);
        void SetLong(long val);
        void SetString(string val);

        string ToJson();
        void ToJson(JsonWriter writer);
    }

    /// <summary>
    /// LOPPTParser expects Initialize before ParseStart and DoRelease last, and needs FileCreator
    /// and ParseClient assigned before Initialize.
    /// </summary>
    public interface IPPTParser
    {
        IFileCreator FileCreator { get; set; }
        IParseClient ParseClient { get; set; }
        event EventHandler<ParseStartEventArgs> OnParseStartEvent;
        event EventHandler<ParseCancalArgs> OnParseCancelEvent;
        event EventHandler<ParseRetryArgs> OnParseRetryEvent;

        void Initialize();
        /// <summary>
        /// In LOPPTParser and LOParseClient, -1 means the whole file; any other value selects a
        /// single page.
        /// </summary>
        void ParseStart(string filePath, int parsePageIndex = -1);
        void ParseCancel();
        void ParseRetry();
        void Clear();
        void DoRelease();
    }
    public interface IPPTSaver
    {
        void Save(string data);
        void SaveOdp(PPTParseModule.SaveInfo saveInfo);
    }
    /// <summary>
    /// LOPPTParser passes OnParseMessageListener as the task's message callback and calls Clear
    /// before each new task.
    /// </summary>
    public interface IParseClient
    {
        /// <summary>
        /// Write-only: the parser supplies the record, and the client fills it in.
        /// </summary>
        SlideFileData CurFileData { set; }
        event Action<int> OnGetMessageEvent;
        event EventHandler<ParseProgressChangedEventArgs> OnParseProgressChangeEvent;
        event EventHandler<ParsePageCompeletedEventArgs> OnParsePageCompletedEvent;
        event EventHandler<ParseCompeletedEventArgs> OnParseCompletedEvent;
        event EventHandler<GetPageNumArgs> OnGetPageNumEvent;
        event Action<int, Vector2> OnPagePPTRectChangeEvent;
        void OnParseMessageListener(string msg);
        void Clear();
    }
    public interface ISvger
    {
        PriviZo.PPTParseRender.SvgInfo SvgInfo
        {
            get; set;
        }
    }
    public interface ITexter
    {
        TextStandardInfo TextInfo
        {
            get; set;
        }
    }
    /// <summary>
    /// None is 0, so a default JsonToken is None.
    /// </summary>
    public enum JsonToken
    {
        None,

        ObjectStart,
        PropertyName,
        ObjectEnd,

        ArrayStart,
        ArrayEnd,

        Int,
        Long,
        Double,

        String,

        Boolean,
        Null
    }

    public enum JsonType
    {
        None,

        Object,
        Array,
        String,
        Int,
        Uint,
        Long,
        Double,
        Boolean
    }

    /// <summary>
    /// The internal form maps object to object; the public generic form is typed on both ends.
    /// </summary>
    internal delegate object ImporterFunc(object input);
    public delegate TValue ImporterFunc<TJson, TValue>(TJson input);

    /// <summary>
    /// PPT 演示文档样式类型
    /// </summary>
    public enum OfficeStyleType
    {
        /// <summary>
        /// Values start at 1, so 0 is not a named member, although default(OfficeStyleType) is
        /// still 0.
        /// </summary>
        PageLayoutStyle = 1, // 布局样式
        DrawingPageStyle = 2, // 幻灯片样式
        MasterPageStyle = 3, // 页面背景样式
        GraphicStyle = 4, // 形状样式
        ParagraphStyle = 5, // 段落样式
        TextStyle = 6, // 文本样式
        TextListStyle = 7, // 列表样式
        TableColumnStyle = 8, // 表格上的列样式
        TableRowStyle = 9, // 表格上的行样式
        TableCellStyle = 10, // 表格单元格样式
        Presentation = 11, // 幻灯片放映样式
    }

    /// <summary>
    /// 文件类型
    /// </summary>
    public enum ParseFileType
    {
        /// <summary>
        /// None is 0, so a default ParseFileType is None.
        /// </summary>
        None,

        /// <summary>
        /// PPT 文件类型
        /// </summary>
        PPT,

        /// <summary>
        /// PPTX 文件类型  
        /// </summary>
        PPTX
    }

    public enum ParserToken
    {
        /// <summary>
        /// Char.MaxValue + 1 is 65536, so Number is 65537 and every token lies above any char code;
        /// tokens and characters can therefore share one int range.
        /// </summary>
        None = System.Char.MaxValue + 1,

        Number,
        True,
        False,
        Null,
        CharSeq,
        Char,

        Text,

        Object,
        ObjectPrime,
        Pair,
        PairRest,
        Array,
        ArrayPrime,
        Value,
        ValueRest,
        String,

        End,
        Epsilon
    }

    internal struct PropertyMetadata
    {
        public MemberInfo Info;
        public bool IsField;
        public Type Type;
    }

    /// <summary>
    /// ShadowInfo
    /// </summary>
    public struct ShadowInfo
    {
        /// <summary>
        /// outer | inner
        /// </summary>
        public string style;

        /// <summary>
        /// X方向偏移
        /// </summary>
        public float offsetX;

        /// <summary>
        /// Y方向偏移
        /// </summary>
        public float offsetY;

        public string color;

        public float opacity;
    }

    /// <summary>
    /// 文本自适应类型
    /// </summary>
    public enum TextBoxArrangementType
    {
        /// <summary>
        /// 不调整
        /// </summary>
        NoArrangement = 0,

        /// <summary>
        /// 文本溢出时自动调整字号；字数较少时会使用最大字号填充整个文本框
        /// </summary>
        IndentationText = 1,

        /// <summary>
        /// 根据文本内容调整文本框大小，确保文本框恰好包裹文本
        /// </summary>
        ChangeTextBoxByContent = 2,
    }

    /// <summary>
    /// 文本排列类型，垂直、东亚竖排、旋转 90度、旋转 270度、艺术字竖排（水平）
    /// </summary>
    public enum TextOrientationType
    {
        /// <summary>
        /// 预设文本框：水平横排效果
        /// 自动文本框：垂直竖排效果
        /// </summary>
        None = 0,

        /// <summary>
        /// 东亚竖排
        /// </summary>
        EA_Vert = 1,

        /// <summary>
        /// 旋转90度
        /// </summary>
        Vert = 2,

        /// <summary>
        /// 旋转270度
        /// </summary>
        Vert270 = 3,

        /// <summary>
        /// 艺术字竖排
        /// </summary>
        WordArtVert = 4
    };

    /// <summary>
    /// 文本横向纵向排列
    /// </summary>
    public enum TextVerticalLayoutType
    {
        /// <summary>
        /// Horizontal and Vertical take 1 and 2 implicitly.
        /// </summary>
        None = 0,

        /// <summary>
        /// 水平
        /// </summary>
        Horizontal,

        /// <summary>
        /// 垂直
        /// </summary>
        Vertical
    }

    /// <summary>
    /// 透明和色渐变类型
    /// </summary>
    public struct TransparentColors
    {
		/// <summary>
		/// 是否设置两个颜色透明度
		/// </summary>
		public bool isSet;

		/// <summary>
		/// 开始颜色
		/// </summary>
		public RGBColor colorFrom;

        /// <summary>
        /// 终止颜色
        /// </summary>
        public RGBColor colorTo;

		/// <summary>
		/// 当前透明度
		/// </summary>
		public float alpha;
    }

    /// <summary>
    /// Takes no arguments and returns an IJsonWrapper.
    /// </summary>
    public delegate IJsonWrapper WrapperFactory();


}

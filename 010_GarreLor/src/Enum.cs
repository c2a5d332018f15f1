using System.ComponentModel;

namespace GarreLor
{
    /// <summary>
    /// 日志类型
    /// </summary>
    internal enum LogType
    {
        NONE = 0,
        WARRNING,
        ERROR
    }

    /// <summary>
    /// 资源加载器类型
    /// </summary>
    public enum LoaderResType
    {
        /// <summary>
        /// None marks an unset type; ResLoaderFactory rejects it with an error instead of loading.
        /// </summary>
        None = 0, //未初始化状态
        Texture2D, //Texture2d
        Texture2DAB,//内置Ab包格式加载
        GameObject,//模型
        Font, //字体
        Shader, //StandardShader
        AudioClip, //目前是非环绕音效 .mp3 .aiff .wav
        Animation, //当前只支持ainm文件加载,并且动画文件必须包含 active属性的曲线数据，否则动画加载会不成功
        PPT,//内置ppt格式加载
        /// <summary>
        /// Movie, ScriptableObject and VoxTerrain have no case in ResLoaderFactory's switch and
        /// fall back to a plain ResLoader.
        /// </summary>
        Movie,//视频Avpro
        UnityScene,// scene
        Buffer,// byte
        Text,// string
        ScriptableObject,// scriptableObject
        VoxTerrain,// voxTerrain
        SkinMateria,// SkinMateria材质球
        AnimationArray,//动画序列
        Prefab,//Prefab
        /// <summary>
        /// Members without explicit values are numbered in declaration order, so inserting one here
        /// shifts the numbers of every later member.
        /// </summary>
        TextureList, //Texture2D 按文件列表顺序加载
        Assetbundle //the asset bundle itself
    };

    /// <summary>
    /// 资源摄像机位置(根据摄像机位置加载不同logo)
    /// </summary>
    public enum CameraPos
    {
        NONE, //未指定
        Camera0,
        Camera1,
        Camera2
    }

    /// <summary>
    /// 资源风格
    /// </summary>
    public enum ResStyle
    {
        NONE, //未指定
        TwiceElement,//二次元
        Pixar,//皮克斯3D
        InkPaintingStyle,//水墨画
        Poto,//矢端
        Realistic,
        Realistic2019, //2019Y轴朝上模型
        Caricature, //卡通漫画
        WaterColour,//水彩画
        OilPainting,//油画
        Sketch,//素描
        BlackAndWhitePrints,//黑白版画
        Inkpainting,//水墨画
        AmericanNostalgia,//美式怀旧
        QHandDrawn,//Q版手绘
        RealisticLOD0,//写实新增LOD0风格
        NewTwiceElement,//二次元新资源格式
        NewPixar//Cg皮克斯

    }

    /// <summary>
    /// 原图大小
    /// </summary>
    public enum ImageSize
    {
        None, //未指定
        Size80, //80X80级别
        Size120, //120X120级别
        Size160, //160X160级别
        Size240, //240X240级别
        Size320, //320X320级别
        Size480, //480X480级别
        Size640, //640X640级别
        Size960, //960X960级别
        Size1080, //1080X1080级别
        Size1200 //1200X1200级别
    }

    public enum FileCategory
    {
        /// <summary>
        /// NONE and PLATFORM_FILE have the same Description text, so mapping a description back to
        /// a value is ambiguous.
        /// </summary>
        [Description("平台文件")] NONE,
        [Description("平台文件")] PLATFORM_FILE,
        [Description("工程文件")] UNITY_PACKAGE,
        [Description("配置文件")] CONFIG_FILE,
        [Description("源文件")] SOURCE_FILE,
        [Description("介绍图")] INTRODUCTION_IMAGE
    }

    public enum LogoType
    {
        PartResPreview = 0,
        Thumb,
        Preview,
        GIF
    }

    public enum LogoSize
    {
        NONE =0,
        Size0,
        Size1,
        Size2,
        Size3,
        Size4
    }
    /// <summary>
    /// 平台
    /// </summary>
    internal enum Platform
    {
        NONE, WINDOWS, ANDROID, IOS, WEB, PS4, CROSS
    }

    /// <summary>
    /// 错误码
    /// </summary>
    public enum ResFactoryErrorCode
    {
        NONE = 0,             //无错误
        /// <summary>
        /// These codes are not sequential; 404 sits apart from the 8xx range, so the numbers are
        /// not usable as an ordering.
        /// </summary>
        ParameterError = 801, //参数错误	参数中有undefined值都会报这个错
        ResourceNotFound = 804,           //要下载但实际不可下载的guid，可能已下架，或者权限发生变化
        DownLoadError = 806,  //下载文件错误
        NetError = 404       //客户端网络问题 
    }

    public enum ResDownloadStatus
    {
        UnKnow = 0,
        Request,
        Stop,
        Pause,
        Continue,
        /// <summary>
        /// Success and Failded are both terminal states.
        /// </summary>
        Success,    //结束
        Failded,    //结束
        /// <summary>The resource may not be downloaded (072's download works end on it as on the terminal states).</summary>
        LIMITED
    }

    /// <summary>
    /// 资源类型
    /// </summary>
    internal enum ResType : int
    {
        PreFile = 0, 
        FILE, 
        LOGO,
        URL
    };

    internal enum InterFaceType
    {
        BatchDownLoad = 0,      //模型批量下载
        SingleDownLoad,         //模型下载
        PreDownLoadOne ,      //预下载一个模型
        PreDownLoad     //预下载多个模型
    }

    /// <summary>
    /// Lod值
    /// </summary>
    public enum LODValue
    {
        LOD0=0,
        LOD1=1,
        LOD2=2,
        LOD3=3,
        LOD4=4
    }

    internal enum CopyStatus
    {
        Waiting, Copying, Success, Failded,Stop
    }
    /// <summary>
    /// 文件类型
    /// </summary>
    internal enum FileType : int
    {
        Resource = 0,
        Logo = 1,
        Plugin = 2,
        UnKnow,
    }
    public enum CachePath
    {
        NONE, File,LocalFile,LoGo,Other,Plugin,Temp,
        PPTSCENE // the 3D PPT scenes' archives
    };
}

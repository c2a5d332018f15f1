/*
 * Classifies resource files into four kinds with explicit values 1 to 4, so zero matches no
 * member.
 */
namespace ResTransfer
{
    public enum ResFileType
    {
        /// <summary>完整地资源文件类型(比如绿幕有原始文件，平台加密文件，平台加密文件)</summary>
        PLATFORM_FILE = 1,
        /// <summary>打包文件</summary>
        UNITY_PACKAGE = 2,
        /// <summary>配置类型的文件(比如视频文件，图片，配置文件)</summary>
        CONFIG = 3,
        /// <summary>源文件</summary>
        SOURCE = 4,
    }
}

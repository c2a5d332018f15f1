using System; 
using HTTPClient;
using System.Net.Sockets;
using ProtoBuf;
using Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
namespace PriviZo.TcpModule
{
    /// <summary>
    /// 文件
    /// </summary>
    [Serializable]
    public class FileDownloadInfo
    {
        /// <summary>
        /// 文件总长度
        /// </summary>
        public long totalLength;
        /// <summary>
        /// 已下载长度
        /// </summary>
        public long downloaded;
        /// <summary>
        /// 文件下载url
        /// </summary>
        public string url;
        /// <summary>
        /// 文件保存路径
        /// </summary>
        public string path;
        /// <summary>
        /// 文件缩略图保存路径
        /// </summary>
        public string thumbnailPath;
        /// <summary>
        /// 是否删除该文件
        /// </summary>
        public bool delete = false;
    }
}

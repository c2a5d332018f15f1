using UnityEngine;
namespace PriviZo.TcpModule
{
    /// <summary>
    /// 房间服务器连接信息
    /// </summary>
    public class RoomConnectionInfo
    {
        /// <summary>
        /// 服务器域名
        /// </summary>
        public string domain;
        /// <summary>
        /// 服务器Ip地址
        /// </summary>
        public string ip;
        /// <summary>
        /// 服务器端口号
        /// </summary>
        public string port;
        /// <summary>
        /// 安全码
        /// </summary>
        public string secureCode;

        /// <summary>
        /// Includes the secure code in plain text, so this string ends up in any log that prints
        /// it.
        /// </summary>
        public override string ToString()
        {
            return
                string.Format("域名：{0} 服务器Ip：{1} 服务器端口号：{2} 安全码：{3}", domain, ip, port, secureCode);
        }
    }
}

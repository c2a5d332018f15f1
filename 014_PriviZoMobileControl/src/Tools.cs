/*
 * Two helpers: one returns the host's IPv4 addresses joined by '&' and caches them, and the other
 * builds a random digit string whose first digit is never 0.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace PriviZo.MobileControl
{
    /// <summary>
    /// 通用工具
    /// </summary>
    public static class Tools
    {
        /// < 本机IP缓存
        private static string _ipAddress;

        /// <summary>
        /// 获取本机所有IPv4地址，以&分隔
        /// </summary>
        /// <returns></returns>
        public static string GetIPAddress()
        {
            // An empty result, as when no IPv4 address is found, is not kept as a cached value, so
            // the DNS lookup runs again on the next call.
            if (string.IsNullOrEmpty(_ipAddress))
            {
                var hostName = Dns.GetHostName();
                var ipList = "";
                var addresses = Dns.GetHostAddresses(hostName);
                foreach (var address in addresses)
                {
                    if (address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        ipList += string.Format("{0}&", address);
                    }
                }
                // Drops the trailing '&': for two addresses A and B the text "A&B&" becomes "A&B".
                if (ipList.Length > 0)
                    ipList = ipList.Substring(0, ipList.Length - 1);
                _ipAddress = ipList;
            }

            return _ipAddress;
        }

        /// <summary>
        /// 生成count位随机数字串，首位不为0
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        public static string GetRandomNum(int count)
        {
            var num = string.Empty;
            var random = new Random();
            for (int i = 0; i < count; ++i)
            {
                // Random.Next excludes its upper bound, so the first digit is 1 to 9 and the
                // others 0 to 9; a count of 0 or less returns an empty string.
                if (i == 0)
                    num += random.Next(1, 10).ToString();
                else
                    num += random.Next(0, 10).ToString();
            }

            return num;
        }
    }
}

/*
 * Builds MAC-style authorization data for HTTP requests by signing a nonce, the upper-cased
 * method, the URL and the host with HMAC-SHA256 under a key stored by Init. All credentials and
 * the clock offset live in static fields, so Init must run before signing, and every Authorization
 * object shares these values. Each nonce joins a millisecond timestamp on the server's clock with
 * eight random characters, and timestamps are kept unique within the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;


namespace NorriFen
{
    public class Authorization
    {
        /// <summary>
        /// Unix epoch, the zero point for nonce timestamps.
        /// </summary>
        private static readonly DateTime NullDateTime = DateTime.Parse("1970-01-01T00:00:00Z");
        /// <summary>
        /// Every timestamp handed out so far, read and written only under Locker, so that no two
        /// nonces share a millisecond.
        /// </summary>
        private static List<long> TimeStampList = new List<long>();
        private static object Locker = new object();

        private static string AccessToken;
        private static string MacKey;
        private static DateTime ServerTime;
        private static DateTime ClientTime;

        private static Authorization instance;
        public static Authorization Instance
        {
            get
            {
                if (instance != null) return instance;
                return new Authorization();
            }
        }

        /// <summary>
        /// Stores the server time together with the local time at which it was read, so that Now
        /// can later reproduce the server clock.
        /// </summary>
        public void Init(string accessToken, string macKey, DateTime serverTime, DateTime clientTime)
        {
            AccessToken = accessToken;
            MacKey = macKey;
            ServerTime = serverTime;
            ClientTime = clientTime;
        }

        public string GetAuthorization(string httpMethod, string url, string host)
        {
            // Returns an empty string instead of signing when the key, URL or host is missing.
            if (string.IsNullOrEmpty(MacKey) || string.IsNullOrEmpty(url) || string.IsNullOrEmpty(host)) return "";

            var nonce = CreateNonce();

            var mac = Hmac(MacKey, nonce, httpMethod, url, host);

            // The id is the access token, and nonce and mac are the exact values that were signed.
            return string.Format("MAC id=\"{0}\",nonce=\"{1}\",mac=\"{2}\"", AccessToken, nonce, mac);
        }

        public object GetMacObj(string http_method, string request_uri, string host)
        {
            var nonce = CreateNonce();

            var mac = Hmac(MacKey, nonce, http_method, request_uri, host);

            return new { mac, nonce, http_method, request_uri, host };
        }

        private string CreateNonce()
        {
            return GetTimeStamp() + ":" + GetRandomStr(8);
        }

        private string Hmac(string key, string nonce, string httpMethod, string url, string host)
        {
            // Canonical text ends each part with a newline, in the order nonce, method, URL, host.
            var newContent = string.Format("{0}\n{1}\n{2}\n{3}\n", nonce, httpMethod.ToUpper(), url, host);
            return Hmac(key, newContent);
        }

        private string Hmac(string key, string content)
        {
            var iso = Encoding.GetEncoding("ISO-8859-1");
            var hmacSha256 = new HMACSHA256(iso.GetBytes(key));
            // Base64 of the 32-byte digest, which is always 44 characters.
            var data = Convert.ToBase64String(hmacSha256.ComputeHash(iso.GetBytes(content)));
            return data;
        }

        private string GetRandomStr(int num)
        {
            string content = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

            var iLen = content.Length;
            var builder = new StringBuilder(num);
            using (var random = new RNGCryptoServiceProvider())
            {
                var bytes = new byte[4];
                for (int i = 0; i < num; i++)
                {
                    random.GetBytes(bytes);
                    // Four random bytes read as an unsigned integer and reduced modulo 62 pick one
                    // character, so 125 gives 1, which is 'b'.
                    builder.Append(content[(int)(BitConverter.ToUInt32(bytes, 0) % (uint)iLen)]);
                }
            }
            return builder.ToString();
        }

        private static DateTime Now
        {
            get
            {
                // Adds the local time elapsed since Init to the server time, so ServerTime
                // 12:00:00 with ClientTime 11:59:50 and a local time of 11:59:55 yields 12:00:05.
                var space = DateTime.Now - ClientTime;

                return ServerTime.Add(space);
            }
        }

        private static long GetTimeStamp()
        {
            var timestamp = (long?)null;
            timestamp = (long)((Now.ToUniversalTime() - NullDateTime.ToUniversalTime())).TotalMilliseconds; ;
            lock (Locker)
            {
                // An already issued timestamp is never reused: the thread waits one millisecond,
                // releases the lock and computes the timestamp again.
                if (!TimeStampList.Contains(timestamp.Value))
                {
                    TimeStampList.Add(timestamp.Value);
                    return timestamp.Value;
                }
                else
                {
                    Thread.Sleep(1);
                }
            }
            return GetTimeStamp();
        }
    }
}

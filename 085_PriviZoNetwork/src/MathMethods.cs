/*
 * Static helpers for signing requests, building random codes and formatting text for display.
 * GetNonce joins a millisecond timestamp with an eight-character GenerateCheckCode. Hmac or
 * EncryptMac then sign the newline-joined nonce, method, URL and host with HMAC-SHA256, and
 * Authorization wraps id, nonce and signature into a MAC header value. The remaining methods stand
 * alone, and nothing keeps state between calls.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace PriviZo.Network
{
    public static class MathMethods
    {
        public enum TIME_TYPE
        {
            COLON, // 冒号隔开型xx:xx:xx
            CHINESE, // 中午模式，xx时:xx分:xx秒
        }
        /// <summary>
        /// Each character takes a fresh 4-byte draw from a cryptographic generator; a codeCount of
        /// zero or less gives an empty string.
        /// </summary>
        public static string GenerateCheckCode(int codeCount)
        {
            string str = string.Empty;
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[4];
                for (int i = 0; i < codeCount; i++)
                {
                    char ch;
                    random.GetBytes(buffer);
                    // Clearing the sign bit keeps draw non-negative, so both remainders stay in
                    // range. For example, draw 12 is even and gives '0'+2 = '2', and draw 7 is odd
                    // and gives 'A'+7 = 'H'.
                    int draw = BitConverter.ToInt32(buffer, 0) & 0x7fffffff;
                    if ((draw % 2) == 0)
                    {
                        ch = (char)(0x30 + ((ushort)(draw % 10)));
                    }
                    else
                    {
                        ch = (char)(0x41 + ((ushort)(draw % 0x1a)));
                    }
                    str = str + ch.ToString();
                }
            }
            return str;

        }

        /// <summary>
        /// Divides by 1024 until the value is under 1024, moving up one unit per step; from MB up,
        /// values that round below 10 keep one decimal. For example, 5767168 becomes 5.5 and gives
        /// "5.5MB", while 1536 becomes 1.5 in KB and Math.Round rounds half to even, giving "2KB".
        /// </summary>
        public static String HumanReadableFilesize(double size)
        {
            String[] units = new String[] { "B", "KB", "MB", "GB", "TB", "PB" };
            double mod = 1024.0;
            int i = 0;
            while (size >= mod)
            {
                size /= mod;
                i++;
            }
            if(i>=2 && Math.Round(size, 1)<10)
            {
                return Math.Round(size, 1) + units[i];
            }
            return Math.Round(size)+units[i];
        }

        /// <summary>
        /// Hours appear only when non-zero, minutes are padded only after hours, and seconds always
        /// have two digits. 3725 gives "1:02:05" or "1小时02分钟05秒", and 65 gives "1:05".
        /// </summary>
        public static string CalTimeByType( int sec, TIME_TYPE type = TIME_TYPE.COLON)
        {
            TimeSpan ts = new TimeSpan(0, 0, sec);

            String timeStr = "";

            if (ts.Hours > 0)
            {
                timeStr = ts.Hours + (type == TIME_TYPE.COLON ? ":" : "小时");
                if (ts.Minutes < 10)
                {
                    timeStr += "0";
                }
            }
            timeStr += ts.Minutes + (type == TIME_TYPE.COLON ? ":" : "分钟");

            if (ts.Seconds < 10)
            {
                timeStr += "0";
            }
            timeStr += ts.Seconds + (type == TIME_TYPE.COLON ? "" : "秒");

            return timeStr;
        }

        /// <summary>
        /// The signed text runs nonce, method, url, host, each ending in a newline, which differs
        /// from the parameter order. Key and text are ASCII-encoded, and HMAC-SHA256 yields 32
        /// bytes, which is 44 characters after EncryptMac's Base64.
        /// </summary>
        public static byte[] hash_hmac(string key, string host, string url, string nonce, string methodname)
        {
            ASCIIEncoding encode = new ASCIIEncoding();
            byte[] keyByte = encode.GetBytes(key);
            string str = nonce + "\n" + methodname + "\n" + url + "\n" + host + "\n";
            byte[] messageBytes = encode.GetBytes(str);
            using (HMACSHA256 hmacsha1 = new HMACSHA256(keyByte))
            {
                return hmacsha1.ComputeHash(messageBytes);
            }
        }



        public static string Authorization(string id, string _nonce, string _mac)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("MAC id=\"{0}\",nonce=\"{1}\",mac=\"{2}\"", id, _nonce, _mac);
            return sb.ToString();
        }



        public static string EncryptMac(string key, string host, string url, string nonce, string methodname="")
        {
            return Convert.ToBase64String(hash_hmac(key, host, url, nonce, methodname));
        }



        /// <summary>
        /// Uses one decimal from 10000 (万) and from 100000000 (亿): 123456 gives "12.3万" and
        /// 150000000 gives "1.5亿"; smaller counts are printed as they are.
        /// </summary>
        public static string GetUseContFormat(int useCount)
        {
            string result = "";
            if (useCount >= 100000000)
            {
                float doubleCount = (float)useCount / 100000000;
                return result = Math.Round(doubleCount, 1) + "亿";
            }
            if (useCount >= 10000)
            {
                float doubleCount = (float)useCount / 10000;
                return result = Math.Round(doubleCount, 1) + "万";
            }
            return result = useCount.ToString();
        }

        public static string GetNonce(DateTime dateTime)
        {
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            // Ticks since the local-time epoch are 100 ns each, and the re-parsed ToString text
            // has no sub-second part. Dropping the last 7 digits leaves whole seconds, and
            // appending "fff" turns that into a millisecond count, which is then followed by ':'
            // and eight GenerateCheckCode characters.
            string timestamp = (DateTime.Parse(dateTime.ToString()) - startTime).Ticks.ToString();
            timestamp = timestamp.Substring(0, timestamp.Length - 7) + dateTime.ToString("fff");

            return timestamp + ":" + MathMethods.GenerateCheckCode(8);
        }

        /// <summary>
        /// Builds the same text as hash_hmac, except that the method is upper-cased and the bytes
        /// are ISO-8859-1, so non-ASCII input signs differently from EncryptMac.
        /// </summary>
        public static string Hmac(string key, string nonce, string httpMethod, string url, string host)
        {
            string message = string.Format("{0}\n{1}\n{2}\n{3}\n", nonce, httpMethod.ToUpper(), url, host);
            return Hmac(key, message);
        }

        public static string Hmac(string key, string content)
        {
            Encoding encode = Encoding.GetEncoding("ISO-8859-1");
            HMACSHA256 hmac = new HMACSHA256(encode.GetBytes(key));
            byte[] signature = hmac.ComputeHash(encode.GetBytes(content));
            return Convert.ToBase64String(signature);
        }

        public static string Base64Decode(Encoding encodeType, string result)
        {
            string strResult = string.Empty;

            // Invalid Base64 throws here, outside the try; only a failure turning the bytes into
            // text returns the input unchanged.
            byte[] outputb = Convert.FromBase64String(result);
            try
            {
                strResult = encodeType.GetString(outputb);
            }
            catch
            {
                strResult = result;
            }

            return strResult;
        }

        //生成接口密钥
        public static void Generator(out string key)
        {
            key = GenerateCheckCode(8);
        }

        // DES加密  
        // strKey为8位
        public static string EncryptDES(string a_strString, string a_strKey)
        {
            DESCryptoServiceProvider DES = new DESCryptoServiceProvider();

            //把字符串放到byte数组中  
            byte[] inputByteArray = Encoding.Default.GetBytes(a_strKey);
            // DES needs exactly 8 key bytes, so a_strKey must give 8 bytes under Encoding.Default,
            // or setting Key throws.
            DES.Key = Encoding.Default.GetBytes(a_strKey);
            DES.Mode = CipherMode.ECB;
            // PKCS7 always pads up to a multiple of 8 bytes, so even an empty string yields one
            // block.
            DES.Padding = PaddingMode.PKCS7;
            ICryptoTransform copy = DES.CreateEncryptor();
            byte[] inputByteArray1 = Encoding.Default.GetBytes(a_strString);
            var value = copy.TransformFinalBlock(inputByteArray1, 0, inputByteArray1.Length);

            return Convert.ToBase64String(value);
        }
        //DES解密

        public static string DecryptDES(string a_strString, string a_strKey)
        {

            DESCryptoServiceProvider DES = new DESCryptoServiceProvider();

            // Key and result use ASCII here; any exception from Base64 parsing or decryption is
            // swallowed and leaves an empty string.
            DES.Key = Encoding.ASCII.GetBytes(a_strKey);
            DES.Mode = CipherMode.ECB;
            DES.Padding = PaddingMode.PKCS7;
            ICryptoTransform DESDecrypt = DES.CreateDecryptor();
            string result = "";
            try
            {
                Byte[] Buffer = Convert.FromBase64String(a_strString);

                result = Encoding.ASCII.GetString(DESDecrypt.TransformFinalBlock(Buffer, 0, Buffer.Length));
            }
            catch (Exception) 
            {
            }
            return result;
        }
    }

}

/*
 * Formats byte sizes, durations and counts as short strings, and builds signed request headers.
 * GetNonce joins a timestamp with a random code from GenerateCheckCode. Hmac or EncryptMac signs
 * nonce, method, URL and host with HMAC-SHA256 and returns Base64. Authorization packs id, nonce
 * and mac into one header value. The rep counter is the only shared state.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace AIWebComponent
{
    public static class MathMethods
    {
        public enum TIME_TYPE
        {
            COLON,
            CHINESE,
        }

        /// <summary>
        /// Bumped on every GenerateCheckCode call so that calls within one clock tick still get
        /// different seeds.
        /// </summary>
        private static int rep = 0;
        public static string GenerateCheckCode(int codeCount)
        {
            string str = string.Empty;
            long ticks = DateTime.Now.Ticks + MathMethods.rep;
            Random random;
            unchecked
            {
                MathMethods.rep++;
                // unchecked lets the long-to-int casts truncate instead of throwing. A long shift
                // count uses only its low six bits, so the shift repeats after 64 calls.
                random = new Random((int)(ticks & 4294967295L) | (int)(ticks >> MathMethods.rep));
            }
            for (int i = 0; i < codeCount; i++)
            {
                char c;
                int draw;
                unchecked
                {
                    draw = random.Next();
                }
                // The parity of the draw picks the character kind: even draws give '0' plus draw %
                // 10, and odd draws give 'A' plus draw % 26.
                if (draw % 2 == 0)
                {
                    c = (char)(48 + (ushort)(draw % 10));
                }
                else
                {
                    c = (char)(65 + (ushort)(draw % 26));
                }
                str += c.ToString();
            }
            return str;
        }
        public static string HumanReadableFilesize(double size)
        {
            string[] units = new string[]
            {
                "B",
                "KB",
                "MB",
                "GB",
                "TB",
                "PB"
            };
            double unitFactor = 1024.0;
            int unitIndex = 0;
            while (size >= unitFactor)
            {
                size /= unitFactor;
                unitIndex++;
            }
            // Bytes and KB, and values that round to 10 or more, drop decimals. For example,
            // 5767168 divides down to 5.5 at index 2, giving "5.5MB", while 1536 gives "2KB"
            // because Math.Round takes 1.5 to even.
            if (unitIndex < 2 || Math.Round(size, 1) >= 10.0)
            {
                return Math.Round(size) + units[unitIndex];
            }
            return Math.Round(size, 1) + units[unitIndex];
        }
        public static string CalTimeByType(int sec, MathMethods.TIME_TYPE type = MathMethods.TIME_TYPE.COLON)
        {
            TimeSpan timeSpan = new TimeSpan(0, 0, sec);
            string text = "";
            // Minutes are padded only when hours are shown, so 3725 gives "1:02:05" and 65 gives
            // "1:05".
            if (timeSpan.Hours > 0)
            {
                text = timeSpan.Hours + ((type == MathMethods.TIME_TYPE.COLON) ? ":" : "小时");
                if (timeSpan.Minutes < 10)
                {
                    text += "0";
                }
            }
            text = string.Concat(new object[]
            {
                text,
                timeSpan.Minutes,
                (type == MathMethods.TIME_TYPE.COLON) ? ":" : "分钟"
            });
            if (timeSpan.Seconds < 10)
            {
                text += "0";
            }
            return text + timeSpan.Seconds + ((type == MathMethods.TIME_TYPE.COLON) ? "" : "秒");
        }
        /// <summary>
        /// Signs nonce, method, url and host, each followed by a newline, as ASCII bytes;
        /// EncryptMac Base64-encodes the result.
        /// </summary>
        public static byte[] hash_hmac(string key, string host, string url, string nonce, string methodname)
        {
            ASCIIEncoding aSCIIEncoding = new ASCIIEncoding();
            byte[] keyBytes = aSCIIEncoding.GetBytes(key);
            byte[] textBytes = new ASCIIEncoding().GetBytes(nonce + "\n" + methodname + "\n" + url + "\n" + host + "\n");
            byte[] result;
            using (HMACSHA256 hMACSHA = new HMACSHA256(keyBytes))
            {
                result = hMACSHA.ComputeHash(textBytes);
            }
            return result;
        }
        public static string Authorization(string id, string _nonce, string _mac)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendFormat("MAC id=\"{0}\",nonce=\"{1}\",mac=\"{2}\"", id, _nonce, _mac);
            return stringBuilder.ToString();
        }
        public static string EncryptMac(string key, string host, string url, string nonce, string methodname = "")
        {
            return Convert.ToBase64String(MathMethods.hash_hmac(key, host, url, nonce, methodname));
        }
        public static string GetUseContFormat(int useCount)
        {
            string result = "";
            // For example, 123456 becomes 12.3456 and is rounded to "12.3万"; from 100000000 upward
            // the 亿 unit is used.
            if (useCount >= 100000000)
            {
                float hundredMillions = (float)useCount / 1E+08f;
                return result = Math.Round((double)hundredMillions, 1) + "亿";
            }
            if (useCount >= 10000)
            {
                float tenThousands = (float)useCount / 10000f;
                return result = Math.Round((double)tenThousands, 1) + "万";
            }
            return result = useCount.ToString();
        }
        public static string GetNonce()
        {
            // Re-parsing the string form of Now drops its fraction of a second.
            DateTime date = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            DateTime d = DateTime.Parse(DateTime.Now.ToString());
            TimeSpan span = d.Subtract(date);
            string s = span.Ticks.ToString();
            // Dropping the last seven digits of the 100-nanosecond ticks leaves whole seconds
            // since the local epoch. The current milliseconds follow, then a colon and an
            // 8-character code.
            s = s.Substring(0, s.Length - 7) + DateTime.Now.ToString("fff");
            return s + ":" + MathMethods.GenerateCheckCode(8);
        }
        public static string Hmac(string key, string nonce, string httpMethod, string url, string host)
        {
            // Uses the same layout as hash_hmac, but the method is upper-cased and the text is
            // encoded as ISO-8859-1.
            string text = string.Format("{0}\n{1}\n{2}\n{3}\n", new object[]{
        nonce,
        httpMethod.ToUpper(),
        url,
        host});
            return MathMethods.Hmac(key, text);
        }
        public static string Hmac(string key, string content)
        {
            Encoding encoding = Encoding.GetEncoding("ISO-8859-1");
            HMACSHA256 hMACSHA = new HMACSHA256(encoding.GetBytes(key));
            byte[] inArray = hMACSHA.ComputeHash(encoding.GetBytes(content));
            return Convert.ToBase64String(inArray);
        }
    }
}

/*
 * Static helpers that format dates, byte sizes, durations and strings as display text. Each method
 * is independent of the others and reads no shared state.
 */
using System;
using System.Text;
using UnityEngine;

namespace EltaTix
{
    public class StrHelper
    {
        //根据时间生成时间描述
        public static string GenDateStr(DateTime date)
        {
            // Counts calendar days, ignoring the time of day, so 23:59 yesterday gives 1, just
            // like 00:01 yesterday.
            var m = (DateTime.Now.Date - date.Date).Days;

            if (m == 0)
            {
                return "今天";
            }

            if (m == 1)
            {
                return "昨天";
            }

            if (m == 2)
            {
                return "前天";
            }

            // Any gap from 3 to 6 days gives the same "3天前" text; 7 or more, and any negative gap
            // (a future date), reach the final return.
            if (m > 2 && m < 7)
            {
                return "3天前";
            }

            return "7天前";
        }

        /// <summary>
        /// Divides by 2^30, then 2^20, then 1024; for example, 1572864 gives "1.50MB" and 512 gives
        /// "0.50KB". The decimal separator follows the current culture.
        /// </summary>
        public static string GenSizeStr(float len)
        {
            float size;
            if ((size = len / 1073741824) >= 1)
            {
                return $"{size:F2}GB";
            }
            else if ((size = len / 1048576) >= 1)
            {
                return $"{size:F2}MB";
            }
            else
            {
                size = len / 1024;
                return $"{size:F2}KB";
            }
        }

        public static string GenTimeStr(long millisecond)
        {
            // Zero-valued units are skipped and milliseconds are dropped, so 3723000 gives
            // "1小时2分3秒", while anything under one second gives an empty string.
            var ts = TimeSpan.FromMilliseconds(millisecond);
            var sb = new StringBuilder();
            if (ts.Days > 0)
            {
                sb.Append(ts.Days).Append("天");
            }
            if (ts.Hours > 0)
            {
                sb.Append(ts.Hours).Append("小时");
            }
            if (ts.Minutes > 0)
            {
                sb.Append(ts.Minutes).Append("分");
            }
            if (ts.Seconds > 0)
            {
                sb.Append(ts.Seconds).Append("秒");
            }
            return sb.ToString();
        }

        public static string GenTimeStr2(long millisecond)
        {
            // Days are not shown, so 90000000 ms, which is 25 hours, formats as "01:00:00".
            var ts = TimeSpan.FromMilliseconds(millisecond);
            return string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
        }


        public static string CutString(string str, int limit)
        {
            if (string.IsNullOrEmpty(str)) return string.Empty;
            // Keeps the first limit characters and appends "..", so ("abcdef", 3) gives "abc.."; a
            // negative limit makes Substring throw.
            if (limit >= str.Length) return str;
            var s = str.Substring(0, limit);
            return s + "..";
        }

        public static string StringToUnicode(string str)
        {
            string outStr = string.Empty;
            if (!string.IsNullOrEmpty(str))
            {
                for (int i = 0; i < str.Length; i++)
                {
                    outStr += "\\u" + ((int)str[i]).ToString("x4").ToUpper();
                }
            }
            return outStr;
        }


    }
}

/*
 * Schedules periodic work from an hour:minute:second pattern. Init turns each part into a match
 * test, GetNextNormalTime scans forward one second at a time for the first matching moment, and
 * IsTimeReady fires each time the clock passes that moment and then schedules the next one. Init
 * must run before IsTimeReady or ValidNormal, because the tests are null until then.
 */
using System;

namespace AMapSDK
{
    public class SystemDataHelper
    {

        /// <summary>
        /// Parts are hour, minute, second; here any hour and any minute match with second 0, giving
        /// one tick per whole minute.
        /// </summary>
        private static string _sysNormalLong = "*:/01:00";
        private static string[] _normals;
        private static Func<int, bool>[] _normalFuncs = new Func<int, bool>[3];

        private static DateTime _nextNormalTime;
        private static DateTime _lastNormalTime;

        public static void Init()
        {
            _normals = _sysNormalLong.Split(':');    
            _normalFuncs[0] = GetValidFunc(_normals[0]); 
            _normalFuncs[1] = GetValidFunc(_normals[1]);    
            _normalFuncs[2] = GetValidFunc(_normals[2]);   
            _nextNormalTime = GetNextNormalTime(DateTime.Now.AddSeconds(1));
        }

        /// <summary>
        /// "*" matches anything, "/N" matches multiples of N, a plain number matches only itself,
        /// and any other text matches only 0; for example "/15" on minutes matches 0, 15, 30 and
        /// 45.
        /// </summary>
        public static Func<int, bool> GetValidFunc(string val)
        {
            if (val == "*")
            {
                return (DateTime) => { return true; };
            }

            int temp = 0;
            if (val.StartsWith("/"))
            {
                if (Int32.TryParse(val.Replace("/", ""), out temp))
                {
                    return (DateTime) => { return DateTime % temp == 0; };
                }
            }
            else if (Int32.TryParse(val, out temp))
            {
                return (DateTime) => { return DateTime == temp; };
            }

            return (DateTime) => { return DateTime == 0; };
        }

        public static bool ValidNormal(DateTime now)
        {
            if (!_normalFuncs[2](now.Second))
            {
                return false;
            }

            if (!_normalFuncs[1](now.Minute))
            {
                return false;
            }

            if (!_normalFuncs[0](now.Hour))
            {
                return false;
            }

            return true;
        }

        public static DateTime GetNextNormalTime(DateTime date)
        {
            while (!ValidNormal(date))
            {
                date = date.AddSeconds(1);
            }

            return date;
        }

        /// <summary>
        /// With the default pattern, a call at 10:16:00.2 against a scheduled 10:16:00 returns true
        /// and moves the schedule to 10:17:00; calls in between return false.
        /// </summary>
        public static  bool IsTimeReady(DateTime now)
        {
            if (now >= _nextNormalTime)
            {
                _nextNormalTime = GetNextNormalTime(now.AddSeconds(1));
                if ((now - _nextNormalTime > TimeSpan.FromMinutes(1)))
                {
                    return false;
                }

                _lastNormalTime = now;
                return true;
            }

            return false;
        }
    }
}

/*
 * Estimates server time by recording one server time together with the local clock at that moment,
 * then adding the local time that has passed since. It also hands out millisecond timestamps that
 * are unique within the process, by remembering each one already issued.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace ResTransfer.UserCenter
{
    public class NetworkTime
    {
        private static bool inited = false;

        public static DateTime ServerTime;
        public static DateTime ClientTime;
        private static List<long> TimeStampList = new List<long>();
        private static object Locker = new object();

        private static readonly DateTime NullDateTime = DateTime.Parse("1970-01-01T00:00:00Z");

        /// <summary>
        /// Only the first call after a reset takes effect; later values are ignored until Init()
        /// clears the flag.
        /// </summary>
        public static void Init(DateTime serverTime)
        {
            if (inited) return;
            ServerTime = serverTime;
            ClientTime = DateTime.Now;
            inited = true;
        }

        public static bool IsInit()
        {
            return inited;
        }

        /// <summary>
        /// Clears the flag and asks the server for its time; the flag turns true only when the
        /// callback arrives.
        /// </summary>
        public static void Init()
        {
            inited = false;
            new UcClient().GetServerTime(time =>
            {
                NetworkTime.Init(time.ServerTime);
            });
        }

        public static DateTime Now
        {
            get
            {
                // If the request has not returned yet, the result is built from whatever
                // ServerTime and ClientTime hold, which are default values on first use.
                if (!inited)
                {
                    Init();
                }
                if (!inited)
                {
                    Debug.LogError("NetworkTime No Init!");
                }
                TimeSpan diff = (DateTime.Now - ClientTime);
                return ServerTime.Add(diff);
            }
        }

        public static long TimeStamp
        {
            get
            {
                return GetTimeStamp();
            }
        }

        private static long GetTimeStamp()
        {
            long timestamp;
            var datetimeoffset = Now - NullDateTime;
            timestamp = (long)datetimeoffset.TotalMilliseconds;
            lock (Locker)
            {
                // On a repeat it sleeps 1 ms and recomputes, so two calls within the same
                // millisecond get different, increasing values.
                if (!TimeStampList.Contains(timestamp))
                {
                    TimeStampList.Add(timestamp);
                    return timestamp;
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

/*
 * Measures download throughput in windows of at least one second. NetSpeedCalculate adds up the
 * byte counts passed to GetNetSize. When NetSpeedUpdate runs after 1000 ms or more, it raises
 * NetSpeedTask's UpdateNetSpeedEvent, hands the total to the callback set by
 * GetAllDownLoadByteSize, and starts a new window.
 */
using System;
using UnityEngine;
namespace GarreLor
{
    class NetSpeedTask
    {
        private static NetSpeedTask instance;
        public static NetSpeedTask Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new NetSpeedTask();
                }

                return instance;
            }
        }
        public event UpdateSingleNetSpeed UpdateNetSpeedEvent;

        public void UpdateNetSpeed()
        {
            //外部传递的是否为空
            if(UpdateNetSpeedEvent != null)
            {
                UpdateNetSpeedEvent();
            }
        }
            
    }
    /// <summary>
    /// 计算网速任务
    /// </summary>
    public class NetSpeedCalculate
    {
        private static NetSpeedCalculate instance;
        public static NetSpeedCalculate Instance
        {
            get
            {
                if(instance == null)
                {
                    instance = new NetSpeedCalculate();
                }   
                return instance;
            }
        }
    
        private long getNetByteSize; 
        private Action<long> netSpeedActionGet;
        private int waitTime = 1000;//1秒刷新一次
        private DateTime time_old = DateTime.Now;
        private TimeSpan ts;

        public void NetSpeedUpdate()
        {
            DateTime time_new = DateTime.Now;
            ts = time_new - time_old;
            // Nothing happens until the window has elapsed, so the figure refreshes only as often
            // as this method is called.
            if (ts.TotalMilliseconds >= waitTime)
            {
                NetSpeedTask.Instance.UpdateNetSpeed();
                if (netSpeedActionGet != null)
                {
                    // The value passed on is the raw byte total of the window, not divided by its
                    // length; 600000 bytes over 1.2 s reports 600000.
                    netSpeedActionGet(CalculateNetSpeed());
                }
                getNetByteSize = 0;
                time_old = time_new;
            }
        }
        public void GetNetSize(int netByteSize)
        {
            getNetByteSize += netByteSize;
        }
        public long CalculateNetSpeed()//获取网速bytes/s
        {
            return getNetByteSize;
        }
     

        public void GetAllDownLoadByteSize(Action<long> netSpeedAction)
        {
            // Only one callback is kept, so a later call replaces the earlier one.
            netSpeedActionGet = netSpeedAction;
        }
    }
}

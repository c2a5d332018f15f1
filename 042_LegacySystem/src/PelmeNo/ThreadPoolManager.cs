/*
 * When the static Instance is created, sets the .NET thread pool to at least 4 and at most 50
 * worker and I/O completion threads; Create queues work items onto that shared pool.
 */
namespace PelmeNo
{
    using System.Collections.Generic;
    using System.Threading;

    internal class ThreadPoolManager
    {
        public static ThreadPoolManager Instance = new ThreadPoolManager();
        public static object Locker = new object();
        public static List<long> TimeStampList = new List<long>();

        public ThreadPoolManager()
        {
            ThreadPool.SetMinThreads(4, 4);
            ThreadPool.SetMaxThreads(50, 50);
        }

        public void Create(WaitCallback callback, object param)
        {
            ThreadPool.QueueUserWorkItem(callback, param);
        }
    }
}

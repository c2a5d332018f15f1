/*
 * Two small helpers: a lazily created per-type singleton, and a loop that splits an index range
 * into one chunk per processor.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace _3DPPT_IMAGE
{
    public class Singleton<T> where T : new()
    {
        /// <summary>
        /// The empty static constructor stops the runtime from initialising instance early, so new
        /// T() runs once, on the first read of Instance.
        /// </summary>
        private class SingletonCreator
        {
            static SingletonCreator()
            {
            }
            internal static readonly T instance = new T();
        }

        public static T Instance
        {

            get
            {
                return SingletonCreator.instance;
            }
        }
    }

    public class Parallel
    {
        public static void For(int from, int to, DelegateFor delFor)
        {
            DelegateProcess proceess = new DelegateProcess((int chunkStart, int chunkEnd) =>
            {
                for (int i = chunkStart; i < chunkEnd; i++)
                {
                    delFor(i);
                }
            });
            int processorCount = Environment.ProcessorCount;
            // Example: from 0, to 10 with 4 processors gives chunkSize 2 and the chunks [0,2)
            // [2,4) [4,6) [6,8), and the remaining 8 and 9 run on the calling thread. With fewer
            // items than processors, chunkSize is 0 and the whole range runs on the calling
            // thread.
            int chunkSize = (to - from) / processorCount;
            IAsyncResult[] list = new IAsyncResult[processorCount];
            int chunkEnd = 0;
            for (int j = 0; j < processorCount; j++)
            {
                int chunkStart = from + j * chunkSize;
                chunkEnd = Math.Min(chunkStart + chunkSize, to);         //掃過的結束位置           
                list[j] = proceess.BeginInvoke(chunkStart, chunkEnd, null, null);

            }
            for (int j = chunkEnd; j < to; j++)
            {
                //最後剩餘的部分，扔到主執行緒執行  
                delFor(j);

            }
            // Waits for every chunk, so all delFor calls have finished when For returns.
            for (int j = 0; j < processorCount; j++)
            {
                proceess.EndInvoke(list[j]);
            }
        }

    }

}

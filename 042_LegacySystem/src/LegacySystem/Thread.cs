/*
 * Provides a Thread type in which both constructors, Start, Abort, Join and Sleep throw
 * NotSupportedException, so no instance can be created and any use fails at run time. IsBackground
 * reads true and throws NotImplementedException when set.
 */
namespace LegacySystem
{
    using System;

    internal class Thread
    {
        public Thread(ThreadStart start)
        {
            throw new NotSupportedException();
        }

        public Thread(ParameterizedThreadStart start)
        {
            throw new NotSupportedException();
        }

        public void Abort()
        {
            throw new NotSupportedException();
        }

        public bool Join(int ms)
        {
            throw new NotSupportedException();
        }

        public void Start()
        {
            throw new NotSupportedException();
        }

        public void Start(object param)
        {
            throw new NotSupportedException();
        }

        public static void Sleep(int ms)
        {
            throw new NotSupportedException();
        }

        public bool IsBackground
        {
            get
            {
                return true;
            }
            set
            {
                throw new NotImplementedException("currently always on background");
            }
        }
    }
}

// Stands in for UniRx's UniRx.SingleAssignmentDisposable: holds a subscription that may be set after it was
// disposed (it is then disposed at once).
using System;

namespace UniRx
{
    internal sealed class SingleAssignmentDisposable : IDisposable
    {
        readonly object gate = new object();
        IDisposable current;
        bool disposed;

        internal IDisposable Disposable
        {
            set
            {
                bool dispose;
                lock (gate)
                {
                    dispose = disposed;
                    if (!disposed)
                    {
                        current = value;
                    }
                }
                if (dispose && value != null)
                {
                    value.Dispose();
                }
            }
        }

        public void Dispose()
        {
            IDisposable old;
            lock (gate)
            {
                if (disposed)
                {
                    return;
                }
                disposed = true;
                old = current;
                current = null;
            }
            old?.Dispose();
        }
    }
}

/*
 * Holds the shared state for URL-polling checkers: a subclass coroutine writes _curStatus each
 * round, Record copies it into _recordStatus, and HasChanged and HasNetwork read from that copy.
 */
using System.Collections.Generic;

namespace PriviZo.NetMonitor
{
    internal abstract class BaseHttpChecker : INetChecker
    {
        internal class HttpCheckArgs
        {
            public List<string> Urls;

            public float DeltaTime;
        }

        protected readonly HttpCheckArgs _args;

        public abstract System.Collections.IEnumerator CheckNetworkStatus();

        protected BaseHttpChecker(HttpCheckArgs args)
        {
            _args = args;
        }

        public void Record()
        {
            _recordStatus = _curStatus;
        }

        public bool HasChanged()
        {
            return !(_recordStatus == _curStatus);
        }

        public bool HasNetwork()
        {
            return _recordStatus;
        }

        /// <summary>
        /// Both start true, so until the first polling round ends no change is reported and the
        /// network counts as present.
        /// </summary>
        protected bool _recordStatus = true;

        protected bool _curStatus = true;
    }
}

using System;

namespace CEF
{
    /// <summary>
    /// A view's loading state: whether it is loading, and whether its history can go back or forward.
    /// </summary>
    [Serializable]
    public class RespLoadingState
    {
        public int id;
        public bool isLoading;
        public bool canGoBack;
        public bool canGoForward;
    }
}

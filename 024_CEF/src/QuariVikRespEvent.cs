namespace CEF
{
    /// <summary>
    /// The browser notifications a WebView listens to, by the message id the native side sends (NotifyMsg):
    /// its off-screen window was made, a page finished / failed / ended its course-player load, and a word
    /// card's script ran (its info message) or its first view painted (the MicroBit message).
    /// </summary>
    internal enum QuariVikRespEvent
    {
        ON_CUSTOM_CREATE = NotifyMsg.MSG_CEFOSRPARENTHWND,
        ON_LOAD_FINISH = NotifyMsg.MSG_CEFLOADED,
        ON_LOAD_ERROR = NotifyMsg.MSG_URLFAILED,
        ON_LOAD_SUCCESS_END = NotifyMsg.MSG_PLAYERLOADED,
        ON_LOAD_END = NotifyMsg.MSG_CEFINFO,
        ON_FIRST_VIEW_PAINT = NotifyMsg.MSG_EFINVOKEMETHODPPT,
    }
}

namespace CEF
{
    /// <summary>
    /// View ids: 1, 2, 3... (0 means none); Reset starts again from 1 after the plug-in is released.
    /// </summary>
    internal static class IDGenerator
    {
        private static int _last;

        public static int Get()
        {
            return ++_last;
        }

        public static void Reset()
        {
            _last = 0;
        }
    }
}

namespace VLPaint.PelmeNo
{
    /// <summary>
    /// Base of the paint managers: one instance per type, made on first use.
    /// </summary>
    public class IVLSingleton<T> where T : class, new()
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new T();
                }
                return _instance;
            }
        }
    }
}

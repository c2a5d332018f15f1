namespace SmashPlayer.Src
{
    /// <summary>
    /// One instance of T, made at its first use.
    /// </summary>
    public class Singleton<T> where T : new()
    {
        private static T s_Instance;
        private static readonly object s_Lock = new object();

        public static T Instance
        {
            get
            {
                lock (s_Lock)
                {
                    if (s_Instance == null)
                    {
                        s_Instance = new T();
                    }
                    return s_Instance;
                }
            }
        }
    }
}

// Stands in for Unity's UnityEngine.Screen: the player window's size (1920x1080 until SetResolution changes it), kept as set.
namespace UnityEngine
{
    /// <summary>
    /// SetResolution takes effect at once, where Unity switches resolution only after the current
    /// frame ends.
    /// </summary>
    public static class Screen
    {
        private static int s_Width = 1920;
        private static int s_Height = 1080;

        public static int width
        {
            get { return s_Width; }
        }

        public static int height
        {
            get { return s_Height; }
        }

        public static bool fullScreen { get; set; }

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

        public static Resolution[] resolutions
        {
            get { return new[] { new Resolution { width = s_Width, height = s_Height } }; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_Width = width;
            s_Height = height;
            fullScreen = fullscreen;
        }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            SetResolution(width, height, fullscreen);
        }
    }
}

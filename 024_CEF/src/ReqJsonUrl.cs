using System;

namespace CEF
{
    /// <summary>
    /// The JSON of a page load sent to QuariVikLoadUrl: the view id, its rectangle, the url, whether it is
    /// drawn off-screen (osr), shown in a window of its own (show) and rendered, and the page language.
    /// </summary>
    [Serializable]
    internal class ReqJsonUrl
    {
        public int id;
        public string url;
        public int x;
        public int y;
        public int width;
        public int height;
        public bool show;
        public bool osr;
        public bool render;
        public string lang = "zh-CN";
    }
}

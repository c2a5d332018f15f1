using System;

namespace CEF
{
    /// <summary>
    /// The JSON of a view's new render rectangle, sent to QuariVikSizeRenderChange.
    /// </summary>
    [Serializable]
    internal class ReqJsonRenderSize
    {
        public int x;
        public int y;
        public int width;
        public int height;
    }
}

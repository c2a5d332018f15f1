// Stands in for the JSON the CEF core reads from QuariVikLoadUrl and QuariVikSizeRenderChange: a view id, its
// rectangle, the url and the page language.
using System;

namespace NativePlugins
{
    [Serializable]
    internal class ViewRequest
    {
        public int id;
        public string url;
        public int width;
        public int height;
        public string lang;
    }
}

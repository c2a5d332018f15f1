/*
 * Kinds of web item. none is -1, below the zero-based values.
 */
namespace EvvoTix.CefHelper
{
    public enum CefItemType
    {
        none = -1,
        lottery=0,
        wechat=1,
        publicAccount=2,
    }
}

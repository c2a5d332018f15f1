/*
 * Defines enumerations naming deployment environments and the service kinds a caller can select.
 */
using LitJson;

namespace AIWebComponent
{
    public enum Env
    {
        dev,      // 开发
        debug,    // 调试
        preProd,  // 预生产
        prod      // 生产
    }

    public enum ServiceType
    {
        None,
        DNAI,
        Chat,
        KP,
        CustomizeQA
    }
}

using System;

namespace FrameworkCore.Attribute
{
    /// <summary>
    /// Marks a VLComponent field (of any access) that templates save and load, as Launcher.config's
    /// paramJson does.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class VLSerializeFieldAttribute : System.Attribute
    {
    }
}

using System;

namespace FrameworkCore.Attribute
{
    /// <summary>
    /// Marks a field that templates never save or load, even when it is marked VLSerializeField.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class VLHideSerializeFieldAttribute : System.Attribute
    {
    }
}

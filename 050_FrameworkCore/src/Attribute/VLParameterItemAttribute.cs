using System;

namespace FrameworkCore.Attribute
{
    /// <summary>
    /// Marks a property that an editor shows as a parameter of its component.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class VLParameterItemAttribute : System.Attribute
    {
    }
}

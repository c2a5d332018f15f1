// The project's own marker of types that are part of the saved slide data.
using System;

namespace PriviZo.DataProvider.DataConvert
{
    /// <summary>
    /// Marks a class, struct or enum that is saved as part of a slide's data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface)]
    public class DataStructAttribute : Attribute
    {
    }
}

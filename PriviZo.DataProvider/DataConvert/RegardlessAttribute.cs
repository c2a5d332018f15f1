// The project's own marker of members that are not part of the saved data.
using System;

namespace PriviZo.DataProvider.DataConvert
{
    /// <summary>
    /// A field or property with this mark is left out of the JSON form and out of copies.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class RegardlessAttribute : Attribute
    {
    }
}

// The project's own marker of members that a copy shares with its source instead of converting.
using System;

namespace PriviZo.DataProvider.DataConvert
{
    /// <summary>
    /// A field with this mark is not saved; a copy takes the same object as its source.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class CloneCopyAttribute : Attribute
    {
    }
}

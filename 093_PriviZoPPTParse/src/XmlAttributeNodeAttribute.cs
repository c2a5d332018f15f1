using System;

namespace PriviZo.PPTParse
{
    /// <summary>
    /// Names the attribute of the flat-ODP XML element that a style or animation property is read
    /// from.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class XmlAttributeNodeAttribute : Attribute
    {
        public string XmlAttributeName { get; set; }
    }
}

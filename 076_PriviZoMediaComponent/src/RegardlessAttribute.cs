/*
 * Marker attribute for properties and fields, carrying no data of its own.
 */
using System;

namespace PriviZo.MediaComponent
{
    [AttributeUsageAttribute(AttributeTargets.Property | AttributeTargets.Field)]
    public class RegardlessAttribute : System.Attribute
    {
        public RegardlessAttribute() { }
    }
}

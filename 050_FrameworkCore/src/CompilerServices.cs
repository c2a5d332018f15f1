/*
 * Declares three attribute classes with no members. Each may be placed only on a parameter, at
 * most once per parameter, and is not inherited. VLAssert marks its file, method and line
 * parameters with them.
 */
using System;
namespace FrameworkCore
{
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
    public class CallerMemberNameAttribute : System.Attribute
    {
        public CallerMemberNameAttribute()
        {
        }
    }
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
    public class CallerFilePathAttribute : System.Attribute
    {
        public CallerFilePathAttribute()
        {
        }
    }
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
    public class CallerLineNumberAttribute : System.Attribute
    {
        public CallerLineNumberAttribute()
        {
        }
    }
}

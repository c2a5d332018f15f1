// The project's own mark of a class that the program's container registers at start (DependencyInjection.Register).
using System;

namespace Autofac
{
    /// <summary>
    /// Without As the class is registered as itself and as each interface it implements; with As it is
    /// registered as that service only, under Key when one is given. Singleton makes one instance
    /// serve every resolve.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class RegisterAttribute : Attribute
    {
        public RegisterAttribute()
        {
        }

        public RegisterAttribute(Type asType, string key)
        {
            As = asType;
            Key = key;
        }

        public bool Singleton { get; set; }

        public Type As { get; set; }

        public string Key { get; set; }
    }
}

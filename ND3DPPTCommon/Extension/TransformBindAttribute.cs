using System;

namespace ND3DPPTCommon.Extension
{
    /// <summary>
    /// Binds a field to the object at a path under the view's root ("" is the root itself), as the
    /// component of the given type, else as the field's own type. UiBind.AutoSetField fills it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class TransformBindAttribute : Attribute
    {
        public string Path { get; private set; }

        public Type Type { get; private set; }

        public TransformBindAttribute(string path, Type type = null)
        {
            Path = path;
            Type = type;
        }
    }
}

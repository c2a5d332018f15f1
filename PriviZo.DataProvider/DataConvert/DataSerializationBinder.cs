// The project's own check of the type names that a saved slide may name in its JSON form.
using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace PriviZo.DataProvider.DataConvert
{
    /// <summary>
    /// A type name in the JSON form is read only if it names the program's own data (a type of this
    /// assembly or of one built against it), a Unity value, a plain value, or a list, array or
    /// dictionary of those: a deck cannot make the reader build any other object.
    /// </summary>
    internal class DataSerializationBinder : DefaultSerializationBinder
    {
        private static readonly Assembly own = typeof(DataSerializationBinder).Assembly;

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = base.BindToType(assemblyName, typeName);
            if (!IsDataType(type))
            {
                throw new JsonSerializationException(string.Format("Type {0} is not slide data.", typeName));
            }
            return type;
        }

        private static bool IsDataType(Type type)
        {
            if (type.IsArray)
            {
                return IsDataType(type.GetElementType());
            }
            if (type.IsGenericType && type.Namespace == "System.Collections.Generic")
            {
                return Array.TrueForAll(type.GetGenericArguments(), IsDataType);
            }
            return type.Assembly == own
                || type.Assembly.GetReferencedAssemblies().Any(a => a.Name == own.GetName().Name)
                || (type.IsValueType && type.Namespace == "UnityEngine")
                || type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime);
        }
    }
}

// Part of the Unity stand-in (no Unity type): Unity's rules for which fields are serialized, shared by Instantiate and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, List<FieldInfo>> s_Cache = new Dictionary<Type, List<FieldInfo>>();

        /// <summary>The serialized fields of a type, base classes first, up to the engine's own base classes.
        /// A field is serialized when it is public or [SerializeField], not static, readonly or [NonSerialized], and of a serializable type;
        /// the stand-in's own classes (built-in components, UnityEvent, ...) keep all such fields, private ones too (their readonly ones are runtime state).</summary>
        internal static List<FieldInfo> Of(Type type)
        {
            List<FieldInfo> fields;
            if (s_Cache.TryGetValue(type, out fields))
            {
                return fields;
            }
            fields = new List<FieldInfo>();
            Stack<Type> chain = new Stack<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
            {
                chain.Push(t);
            }
            foreach (Type t in chain)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(AnyInstance))
                {
                    if (f.IsNotSerialized || f.IsLiteral || f.IsInitOnly || !IsSerializableType(f.FieldType, engineType))
                    {
                        continue;
                    }
                    if (engineType || f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                    {
                        fields.Add(f);
                    }
                }
            }
            s_Cache[type] = fields;
            return fields;
        }

        /// <summary>Values (primitives, strings, enums, structs), object references, [Serializable] classes, and arrays or lists of those.</summary>
        internal static bool IsSerializableType(Type type, bool engineType)
        {
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsPointer || type == typeof(IntPtr))
            {
                return false;
            }
            Type element = ElementType(type);
            if (element != null)
            {
                return ElementType(element) == null && IsSerializableType(element, engineType);
            }
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsValueType)
            {
                return !type.IsGenericType || engineType;
            }
            if (type.IsAbstract || type.IsInterface || type == typeof(object) || typeof(IEnumerable).IsAssignableFrom(type))
            {
                return false;
            }
            return type.IsSerializable || type.Assembly == typeof(Object).Assembly;
        }

        /// <summary>The element type of an array or a List, else null.</summary>
        internal static Type ElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 ? type.GetElementType() : null;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return type.GetGenericArguments()[0];
            }
            return null;
        }

        /// <summary>Gives a script's serialized fields that are null what Unity's serializer gives them: an empty array or list,
        /// a new instance of a [Serializable] class (its fields filled the same way, to Unity's depth limit).</summary>
        internal static void FillNulls(object target, int depth = 0)
        {
            if (depth > 7 || target.GetType().Assembly == typeof(Object).Assembly)
            {
                return;
            }
            foreach (FieldInfo f in Of(target.GetType()))
            {
                Type type = f.FieldType;
                if (f.GetValue(target) != null || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || type.IsValueType)
                {
                    continue;
                }
                object value = type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Create(type);
                if (ElementType(type) == null)
                {
                    FillNulls(value, depth + 1);
                }
                f.SetValue(target, value);
            }
        }

        /// <summary>A new instance of a serializable class (its constructor runs, as Unity's does).</summary>
        internal static object Create(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type);
            }
        }
    }
}

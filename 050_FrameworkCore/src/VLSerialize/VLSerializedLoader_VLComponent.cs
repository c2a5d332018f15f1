/*
 * Serialize turns a component into a JSON string; DeSerializeOverWrite reads one back into an
 * existing component and touches only the fields the JSON names. Both take their field list from
 * GetFields and convert each value through the paired ToJson and FromJson, which recurse into list
 * and array elements under the same rules. Component references travel as guids and resolve only
 * against the list passed to the static overload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using FrameworkCore.Attribute;
using LitJson;
using UnityEngine;

namespace FrameworkCore.VLSerialize
{
    /// <summary>
    /// Loader of components: a JSON object of the component's [VLSerializeField] fields (any access,
    /// base classes included, less the [VLHideSerializeField] ones). Numbers, strings and bools are
    /// written as themselves, lists and arrays as arrays, a reference to another VLComponent as that
    /// component's guid, and any other value (Vector3, Quaternion, a class) as JsonUtility writes it.
    /// </summary>
    public class VLSerializedLoader_VLComponent : VLSerializedLoaderBase
    {
        /// <summary>
        /// DeclaredOnly makes each class in the chain report only its own fields, so private fields
        /// of base classes are found and no field is listed twice.
        /// </summary>
        private const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public override object Serialize(object classInstance)
        {
            JsonData json = JsonDataExtensions.CreateEmptyObj();
            foreach (FieldInfo field in GetFields(classInstance.GetType()))
            {
                json[field.Name] = ToJson(field.GetValue(classInstance), field.FieldType);
            }
            return json.ToJson();
        }

        public override void DeSerializeOverWrite(object classInstance, object data)
        {
            // Passes no reference list, so every component reference named in the JSON is set to
            // null.
            DeSerializeOverWrite((string)data, null, (VLComponent)classInstance);
        }

        /// <summary>
        /// Sets the fields the JSON names and leaves the others; a component reference is looked up by
        /// guid among listRefComponent (null when it is not there).
        /// </summary>
        public static void DeSerializeOverWrite(string strJson, List<VLComponent> listRefComponent, VLComponent component)
        {
            JsonData json = JsonMapper.ToObject(strJson);
            if (json == null || !json.IsObject)
            {
                return;
            }
            foreach (FieldInfo field in GetFields(component.GetType()))
            {
                if (json.ContainsKey(field.Name))
                {
                    field.SetValue(component, FromJson(json[field.Name], field.FieldType, listRefComponent));
                }
            }
        }

        private static List<FieldInfo> GetFields(Type type)
        {
            List<FieldInfo> fields = new List<FieldInfo>();
            // Stops at MonoBehaviour, so its fields and those of classes above it are never read;
            // a type outside that chain is walked up to object.
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(FieldFlags))
                {
                    if (field.IsDefined(typeof(VLSerializeFieldAttribute), true) && !field.IsDefined(typeof(VLHideSerializeFieldAttribute), true))
                    {
                        fields.Add(field);
                    }
                }
            }
            return fields;
        }

        private static Type ElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }
            // Only arrays and List<T> count as collections; any other collection goes to
            // JsonUtility.
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
        }

        private static JsonData ToJson(object value, Type type)
        {
            // Tested on the declared type, so a field typed as a component is written as its guid,
            // or as null when empty.
            if (typeof(VLComponent).IsAssignableFrom(type))
            {
                VLComponent component = value as VLComponent;
                return component == null ? null : new JsonData(component.guid);
            }
            if (value == null)
            {
                return null;
            }
            if (type == typeof(string))
            {
                return new JsonData((string)value);
            }
            if (type == typeof(bool))
            {
                return new JsonData((bool)value);
            }
            if (type == typeof(int) || type.IsEnum)
            {
                return new JsonData(Convert.ToInt32(value));
            }
            // uint goes as a 64-bit number because values above 2147483647, such as 4000000000, do
            // not fit an int.
            if (type == typeof(long) || type == typeof(uint))
            {
                return new JsonData(Convert.ToInt64(value));
            }
            if (type == typeof(float) || type == typeof(double))
            {
                return new JsonData(Convert.ToDouble(value));
            }
            Type element = ElementType(type);
            if (element != null)
            {
                // Each element is converted with the element type, so a List of components becomes
                // an array of guids.
                JsonData array = new JsonData();
                array.SetJsonType(JsonType.Array);
                foreach (object item in (IList)value)
                {
                    array.Add(ToJson(item, element));
                }
                return array;
            }
            // The JsonUtility text is parsed back so the value nests as a JSON object rather than
            // a quoted string.
            return JsonMapper.ToObject(JsonUtility.ToJson(value));
        }

        private static object FromJson(JsonData json, Type type, List<VLComponent> listRefComponent)
        {
            if (json == null)
            {
                // A JSON null gives the type's default: 0, false or Vector3.zero for value types,
                // and null otherwise.
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (typeof(VLComponent).IsAssignableFrom(type))
            {
                string guid = json.AsString();
                // The first component with the guid wins; null entries are skipped, and a guid
                // found nowhere gives null.
                return listRefComponent == null ? null : listRefComponent.Find(c => c != null && c.guid == guid);
            }
            if (type == typeof(string))
            {
                return json.AsString();
            }
            if (type == typeof(bool))
            {
                return json.AsBool();
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, json.AsLong());
            }
            if (type.IsPrimitive)
            {
                // Goes through double, and Convert.ChangeType rounds integer types to the nearest
                // even value, so 2.5 becomes 2 and 3.5 becomes 4.
                return Convert.ChangeType(json.AsDouble(), type);
            }
            Type element = ElementType(type);
            if (element != null)
            {
                // Arrays are sized to the JSON array up front and filled by index; lists start
                // empty and grow by Add.
                IList list = type.IsArray ? (IList)Array.CreateInstance(element, json.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < json.Count; i++)
                {
                    object item = FromJson(json[i], element, listRefComponent);
                    if (type.IsArray)
                    {
                        list[i] = item;
                    }
                    else
                    {
                        list.Add(item);
                    }
                }
                return list;
            }
            // Any other type, such as Vector3 or a serializable class, is rebuilt by JsonUtility
            // from the nested object's text.
            return JsonUtility.FromJson(json.ToJson(), type);
        }
    }
}

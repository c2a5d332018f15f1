/*
 * Persists modifier structs in two forms: whole-struct binary bytes through one shared
 * BinaryFormatter, and a reflection-based XML layout. SerializeXML writes a "type" marker element
 * and then one child element per public instance field. Simple values go in an attribute named
 * after the field, and nested structs recurse into that child element. DeserializeXML and
 * DeserializeLoaderInfo read the same layout back and skip missing elements, while ValueToString
 * and ValueFromString convert field values to and from text.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using Mono.Data.Sqlite;
using UnityEngine;

namespace HDAvatarEditer
{
    /// <summary>
    /// 数据持久化文件
    /// </summary>
    public class SerializeHelper
    {
        /// <summary>
        /// One static formatter is shared by Serialize and Deserialize.
        /// </summary>
        private static BinaryFormatter formatter = new BinaryFormatter();

        /// <summary>
        /// 序列化
        /// </summary>
        public static byte[] Serialize<T>(T data) where T : struct
        {
            MemoryStream ms = new MemoryStream();
            formatter.Serialize(ms, data);
            return ms.ToArray();
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        public static T Deserialize<T>(byte[] array) where T : struct
        {
            // The bytes must come from Serialize for the same T, or the cast throws
            // InvalidCastException.
            MemoryStream ms = new MemoryStream(array);
            return (T)formatter.Deserialize(ms);
        }

        public static void SerializeXML<T>(T Inst, XmlNode node)
        {
            XmlDocument doc = node.OwnerDocument;
            XmlNode parentnode = node;

            Type type = typeof(T);
            XmlElement typeElement = doc.CreateElement("type");
            // The type element stores the type's full name, but readers only check that the
            // element exists, not its value.
            typeElement.SetAttribute("type", type.ToString());
            parentnode.AppendChild(typeElement);
            // Only public fields are written, so auto-properties such as Name and
            // RelativeResIdList, whose backing fields are private, are not saved.
            var proplist = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
            foreach (var v in proplist)
            {
                XmlElement element = doc.CreateElement(v.Name);
                var val = v.GetValue(Inst);

                // A nested struct is written by calling SerializeXML again through reflection with
                // its own field type, so its element gets its own "type" marker.
                if (IsStruct(v.FieldType))
                {
                    var mtd = typeof(SerializeHelper).GetMethod("SerializeXML", BindingFlags.Public | BindingFlags.Static);
                    var gmtd = mtd.MakeGenericMethod(new Type[] { v.FieldType });
                    gmtd.Invoke(null, new object[] { val, element });
                }
                else
                {
                    // E.g. a float field Age of 0.5 becomes an element Age with attribute
                    // Age="0.5"; a null or empty text leaves the element without an attribute.
                    string changestr = ValueToString(v.GetValue(Inst));
                    if (!string.IsNullOrEmpty(changestr))
                    {
                        element.SetAttribute(v.Name, changestr);
                    }
                }
                parentnode.AppendChild(element);
            }
        }

        /// <summary>
        /// Returns true only for value types that are not enums and not one of the listed leaf
        /// types; int, float, bool, Vector2, Vector3 and Color are written as attributes, while
        /// other structs recurse.
        /// </summary>
        public static bool IsStruct(Type t)
        {
            if (t.IsClass || t.IsArray || t.IsEnum)
            {
                return false;
            }
            else if (t == typeof(string) || t == typeof(int) || t == typeof(float) ||
                t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Color) || t == typeof(bool))
            {
                return false;
            }
            else if (t.IsValueType)
            {
                return true;
            }
            return false;
        }

        public static void DeserializeXML<T>(ref T Inst, XmlNode node)
        {
            XmlElement element = node.SelectSingleNode("type") as XmlElement;
            if (element == null)
                return;
            Type type = typeof(T);
            var proplist = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
            // The instance is boxed once so that every FieldInfo.SetValue changes the same box;
            // setting fields on a value-type T directly would only change copies. The box is
            // written back into the ref parameter at the end.
            object outval = Inst;
            foreach (var v in proplist)
            {
                XmlElement element1 = node.SelectSingleNode(v.Name) as XmlElement;
                if (element1 == null)
                {
                    continue;
                }
                if (IsStruct(v.FieldType))
                {
                    // A nested struct is read starting from the field's current value, so fields
                    // missing from the XML keep what they had.
                    object Re = DeserializeLoaderInfo(element1, v.GetValue(outval));
                    v.SetValue(outval, Re);
                    continue;
                }
                string valstr = element1.GetAttribute(v.Name);
                object change = ValueFromString(v.FieldType, valstr);
                v.SetValue(outval, change);
            }
            Inst = (T)outval;
        }

        /// <summary>
        /// Uses obj's runtime type, so it works when the struct arrives boxed as object. Nested
        /// fields here start from a fresh default instance rather than the current value. Without a
        /// type element it returns default(T).
        /// </summary>
        public static T DeserializeLoaderInfo<T>(XmlNode node, T obj)
        {
            XmlElement element = node.SelectSingleNode("type") as XmlElement;
            if (element == null) return default(T);
            Type type = obj.GetType();
            var proplist = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
            object outval = obj;
            foreach (var v in proplist)
            {
                XmlElement element1 = node.SelectSingleNode(v.Name) as XmlElement;
                if (element1 == null)
                {
                    continue;
                }
                if (IsStruct(v.FieldType))
                {
                    object t = Activator.CreateInstance(v.FieldType);
                    object Re = DeserializeLoaderInfo(element1, t);
                    v.SetValue(outval, Re);
                    continue;
                }
                string valstr = element1.GetAttribute(v.Name);
                object change = ValueFromString(v.FieldType, valstr);
                v.SetValue(outval, change);
            }
            T t1 = (T)outval;
            return t1;
        }

        /// <summary>
        /// Empty input and unlisted types give null. Bad bool text gives false, while bad int or
        /// float text makes Convert throw FormatException.
        /// </summary>
        public static object ValueFromString(Type t, string InputValue)
        {
            if (string.IsNullOrEmpty(InputValue))
            {
                return null;
            }
            if (t == typeof(string))
            {
                return InputValue;
            }
            else if (t == typeof(int))
            {
                return Convert.ToInt32(InputValue);
            }
            else if (t == typeof(float))
            {
                return Convert.ToSingle(InputValue);
            }
            else if (t == typeof(Vector2))
            {
                return VariableConvert.stringToVec2(InputValue);
            }
            else if (t == typeof(Vector3))
            {
                return VariableConvert.stringToVec3(InputValue);
            }
            else if (t == typeof(Color))
            {
                return VariableConvert.stringToColor(InputValue);
            }
            else if (t == typeof(PHYSIQUE_TYPE))
            {
                return VariableConvert.StringToPhysiqueType(InputValue);
            }
            else if (t == typeof(bool))
            {
                bool re = false;
                try
                {
                    re = Convert.ToBoolean(InputValue);
                    return re;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return null;
        }

        /// <summary>
        /// Vectors and colours use VariableConvert, and everything else uses ToString. A null input
        /// gives null, which SerializeXML treats as no attribute.
        /// </summary>
        public static string ValueToString(object InputValue)
        {
            if (InputValue == null) return null;
            Type t = InputValue.GetType();
            if (t == typeof(Vector2))
            {
                Vector2 v = (Vector2)InputValue;
                return VariableConvert.ChangeVec2ToStr(v);
            }
            else if (t == typeof(Vector3))
            {
                Vector3 v = (Vector3)InputValue;
                return VariableConvert.ChangeVec3ToStr(v);
            }
            else if (t == typeof(Color))
            {
                Color v = (Color)InputValue;
                return VariableConvert.ChangeColorToStr(v);
            }

            return InputValue.ToString();
        }
    }
}

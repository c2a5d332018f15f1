// Stands in for Unity's UnityEngine.JsonUtility: JSON of an object's serialized fields (public and [SerializeField]), nested [Serializable]
// classes and structs, arrays and lists, with Unity's rules (no dictionaries or properties; enums as numbers; missing fields keep their values).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private const int MaxDepth = 10;

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            Type type = obj.GetType();
            // Unity throws this exception for UnityEngine.Object instances other than
            // MonoBehaviour and ScriptableObject. This stub instead throws it for primitives,
            // strings and the types SerializedFields.ElementType matches, and it writes out the
            // fields of any Object it is given.
            if (type.IsPrimitive || obj is string || SerializedFields.ElementType(type) != null)
            {
                throw new ArgumentException("JsonUtility.ToJson does not support engine types.");
            }
            StringBuilder sb = new StringBuilder();
            WriteObject(sb, obj, prettyPrint, 0);
            return sb.ToString();
        }

        private static void WriteObject(StringBuilder sb, object obj, bool pretty, int depth)
        {
            sb.Append('{');
            bool first = true;
            foreach (FieldInfo f in SerializedFields.Of(obj.GetType()))
            {
                object value = f.GetValue(obj);
                if (depth >= MaxDepth && !IsScalar(f.FieldType))
                {
                    continue;
                }
                sb.Append(first ? string.Empty : ",");
                first = false;
                NewLine(sb, pretty, depth + 1);
                WriteString(sb, f.Name);
                sb.Append(pretty ? ": " : ":");
                WriteValue(sb, value, f.FieldType, pretty, depth + 1);
            }
            if (!first)
            {
                NewLine(sb, pretty, depth);
            }
            sb.Append('}');
        }

        private static bool IsScalar(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string);
        }

        private static void NewLine(StringBuilder sb, bool pretty, int depth)
        {
            if (pretty)
            {
                sb.Append('\n').Append(' ', depth * 4);
            }
        }

        private static void WriteValue(StringBuilder sb, object value, Type type, bool pretty, int depth)
        {
            if (type == typeof(string))
            {
                WriteString(sb, (string)value ?? string.Empty);
            }
            else if (type == typeof(bool))
            {
                sb.Append((bool)value ? "true" : "false");
            }
            else if (type == typeof(float))
            {
                sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (type == typeof(double))
            {
                sb.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (type.IsEnum)
            {
                sb.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            }
            else if (type.IsPrimitive)
            {
                sb.Append(Convert.ToString(type == typeof(char) ? (int)(char)value : value, CultureInfo.InvariantCulture));
            }
            else if (typeof(Object).IsAssignableFrom(type))
            {
                Object o = value as Object;
                sb.Append("{\"instanceID\":").Append(o == null ? 0 : o.GetInstanceID()).Append('}');
            }
            else if (SerializedFields.ElementType(type) != null)
            {
                Type element = SerializedFields.ElementType(type);
                sb.Append('[');
                IList list = value as IList;
                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        sb.Append(i == 0 ? string.Empty : ",");
                        NewLine(sb, pretty, depth + 1);
                        WriteValue(sb, list[i], element, pretty, depth + 1);
                    }
                    if (list.Count > 0)
                    {
                        NewLine(sb, pretty, depth);
                    }
                }
                sb.Append(']');
            }
            else
            {
                WriteObject(sb, value ?? SerializedFields.Create(type), pretty, depth);
            }
        }

        private static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }

        public static T FromJson<T>(string json)
        {
            object result = FromJson(json, typeof(T));
            return result == null ? default(T) : (T)result;
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            // Unity also rejects abstract types here with the same exception. This stub checks
            // only for UnityEngine.Object, so an abstract type goes on to SerializedFields.Create.
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            object target = SerializedFields.Create(type);
            FromJsonOverwrite(json, target);
            return target;
        }

        /// <summary>Sets the object's serialized fields that the JSON names; the others keep their values.</summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            if (objectToOverwrite == null)
            {
                throw new ArgumentNullException("objectToOverwrite");
            }
            // Outside the Editor, Unity throws an ArgumentException when the target is a
            // UnityEngine.Object other than a MonoBehaviour or ScriptableObject. This stub has no
            // such check and overwrites the fields of any target.
            Dictionary<string, object> parsed = new Parser(json).ParseRoot() as Dictionary<string, object>;
            if (parsed == null)
            {
                throw new ArgumentException("JSON must represent an object type.");
            }
            ReadObject(parsed, objectToOverwrite, 0);
        }

        private static void ReadObject(Dictionary<string, object> json, object target, int depth)
        {
            foreach (FieldInfo f in SerializedFields.Of(target.GetType()))
            {
                object value;
                if (!json.TryGetValue(f.Name, out value) && !TryFormerName(json, f, out value))
                {
                    continue;
                }
                f.SetValue(target, ReadValue(value, f.FieldType, f.GetValue(target), depth + 1));
            }
        }

        private static bool TryFormerName(Dictionary<string, object> json, FieldInfo f, out object value)
        {
            foreach (FormerlySerializedAsAttribute former in f.GetCustomAttributes(typeof(FormerlySerializedAsAttribute), false))
            {
                if (json.TryGetValue(former.oldName, out value))
                {
                    return true;
                }
            }
            value = null;
            return false;
        }

        private static object ReadValue(object json, Type type, object current, int depth)
        {
            if (type == typeof(string))
            {
                return json == null ? null : Convert.ToString(json, CultureInfo.InvariantCulture);
            }
            if (type == typeof(bool))
            {
                return json is bool ? json : json is long ? (object)((long)json != 0) : current;
            }
            if (type.IsEnum)
            {
                if (json is string)
                {
                    return Enum.Parse(type, (string)json);
                }
                return json is long || json is double ? Enum.ToObject(type, Convert.ToInt64(json, CultureInfo.InvariantCulture)) : current;
            }
            if (type.IsPrimitive)
            {
                if (json is long || json is double)
                {
                    return type == typeof(char) ? (object)(char)Convert.ToInt32(json, CultureInfo.InvariantCulture) : Convert.ChangeType(json, type, CultureInfo.InvariantCulture);
                }
                return json is string ? Convert.ChangeType((string)json, type, CultureInfo.InvariantCulture) : current;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return current;
            }
            Type element = SerializedFields.ElementType(type);
            if (element != null)
            {
                List<object> items = json as List<object>;
                if (items == null)
                {
                    return current;
                }
                IList list = type.IsArray ? (IList)Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++)
                {
                    object item = ReadValue(items[i], element, element.IsValueType ? Activator.CreateInstance(element) : null, depth + 1);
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
            Dictionary<string, object> fields = json as Dictionary<string, object>;
            if (fields == null || depth > MaxDepth)
            {
                return current;
            }
            object target = current ?? SerializedFields.Create(type);
            ReadObject(fields, target, depth);
            return target;
        }

        /// <summary>A JSON reader: objects as dictionaries, arrays as lists, integers as long, other numbers as double.</summary>
        internal sealed class Parser
        {
            private readonly string m_Text;
            private int m_Pos;

            public Parser(string text)
            {
                m_Text = text;
            }

            public object ParseRoot()
            {
                object value = ParseValue();
                SkipSpace();
                if (m_Pos < m_Text.Length)
                {
                    throw Error("The document root must not be followed by other values.");
                }
                return value;
            }

            private ArgumentException Error(string message)
            {
                return new ArgumentException("JSON parse error: " + message + " (at " + m_Pos + ")");
            }

            private void SkipSpace()
            {
                while (m_Pos < m_Text.Length && char.IsWhiteSpace(m_Text[m_Pos]))
                {
                    m_Pos++;
                }
            }

            private object ParseValue()
            {
                SkipSpace();
                if (m_Pos >= m_Text.Length)
                {
                    throw Error("The document is empty.");
                }
                char c = m_Text[m_Pos];
                if (c == '{')
                {
                    return ParseObject();
                }
                if (c == '[')
                {
                    return ParseArray();
                }
                if (c == '"')
                {
                    return ParseString();
                }
                if (Word("true"))
                {
                    return true;
                }
                if (Word("false"))
                {
                    return false;
                }
                if (Word("null"))
                {
                    return null;
                }
                return ParseNumber();
            }

            private bool Word(string word)
            {
                if (string.CompareOrdinal(m_Text, m_Pos, word, 0, word.Length) == 0)
                {
                    m_Pos += word.Length;
                    return true;
                }
                return false;
            }

            private Dictionary<string, object> ParseObject()
            {
                Dictionary<string, object> result = new Dictionary<string, object>();
                m_Pos++;
                SkipSpace();
                if (m_Pos < m_Text.Length && m_Text[m_Pos] == '}')
                {
                    m_Pos++;
                    return result;
                }
                while (true)
                {
                    SkipSpace();
                    if (m_Pos >= m_Text.Length || m_Text[m_Pos] != '"')
                    {
                        throw Error("Missing a name for object member.");
                    }
                    string name = ParseString();
                    SkipSpace();
                    if (m_Pos >= m_Text.Length || m_Text[m_Pos] != ':')
                    {
                        throw Error("Missing a colon after a name of object member.");
                    }
                    m_Pos++;
                    result[name] = ParseValue();
                    SkipSpace();
                    if (m_Pos < m_Text.Length && m_Text[m_Pos] == ',')
                    {
                        m_Pos++;
                        continue;
                    }
                    if (m_Pos < m_Text.Length && m_Text[m_Pos] == '}')
                    {
                        m_Pos++;
                        return result;
                    }
                    throw Error("Missing a comma or '}' after an object member.");
                }
            }

            private List<object> ParseArray()
            {
                List<object> result = new List<object>();
                m_Pos++;
                SkipSpace();
                if (m_Pos < m_Text.Length && m_Text[m_Pos] == ']')
                {
                    m_Pos++;
                    return result;
                }
                while (true)
                {
                    result.Add(ParseValue());
                    SkipSpace();
                    if (m_Pos < m_Text.Length && m_Text[m_Pos] == ',')
                    {
                        m_Pos++;
                        continue;
                    }
                    if (m_Pos < m_Text.Length && m_Text[m_Pos] == ']')
                    {
                        m_Pos++;
                        return result;
                    }
                    throw Error("Missing a comma or ']' after an array element.");
                }
            }

            private string ParseString()
            {
                StringBuilder sb = new StringBuilder();
                m_Pos++;
                while (m_Pos < m_Text.Length)
                {
                    char c = m_Text[m_Pos++];
                    if (c == '"')
                    {
                        return sb.ToString();
                    }
                    if (c != '\\')
                    {
                        sb.Append(c);
                        continue;
                    }
                    if (m_Pos >= m_Text.Length)
                    {
                        break;
                    }
                    char e = m_Text[m_Pos++];
                    switch (e)
                    {
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'u':
                            if (m_Pos + 4 > m_Text.Length)
                            {
                                throw Error("Incorrect hex digit after \\u escape in string.");
                            }
                            sb.Append((char)int.Parse(m_Text.Substring(m_Pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                            m_Pos += 4;
                            break;
                        // The valid escapes \", \\ and \/ end up here. Any other escaped character
                        // is also kept as it stands, where Unity's parser stops with an
                        // invalid-escape error.
                        default: sb.Append(e); break;
                    }
                }
                throw Error("Missing a closing quotation mark in string.");
            }

            private object ParseNumber()
            {
                int start = m_Pos;
                // The token is any run of these characters. So this stub accepts forms that
                // Unity's parser rejects as invalid values, such as a leading plus sign, as long
                // as long or double parsing takes them.
                while (m_Pos < m_Text.Length && "+-0123456789.eE".IndexOf(m_Text[m_Pos]) >= 0)
                {
                    m_Pos++;
                }
                string token = m_Text.Substring(start, m_Pos - start);
                long integer;
                if (token.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(token, NumberStyles.Integer, CultureInfo.InvariantCulture, out integer))
                {
                    return integer;
                }
                double number;
                if (token.Length > 0 && double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    return number;
                }
                throw Error("Invalid value.");
            }
        }
    }
}

/*
 * Wraps a LitJson JsonData tree as a serialization node. Keyed values of primitive types are read
 * and written directly, and other types go through Unity's JsonUtility. The array helpers store
 * each element as its own JSON object, and a list of field names lets fields holding raw JsonData
 * travel as nested JSON: AddValueArray copies them in on write, and GetValueArray puts them back
 * into the object's fields on read. A null value at construction becomes an empty JsonData, but a
 * non-JsonData value becomes null, after which every accessor reports missing or false.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace FrameworkCore.VLSerialize
{

    class VLSerializeNode_JSON : IVLSerializeNode
    {
        JsonData m_objValue;
        public VLSerializeNode_JSON()
        {
            m_objValue = new JsonData();
        }
        public VLSerializeNode_JSON(object objValue)
        {
            if (objValue == null)
            {
                m_objValue = new JsonData();
            }
            else
            {
                m_objValue = objValue as JsonData;
            }
        }

        public void SetValue(object objValue)
        {
            // Replaces the tree. A value that is not JsonData leaves the node empty (null), not
            // unchanged.
            m_objValue = objValue as JsonData;
        }

        public object GetValue()
        {
            return m_objValue;
        }

        /// <summary>
        /// Returns default(T) when the tree or key is missing. Supported primitives are read with
        /// the matching As conversion. Any other T is rebuilt by turning the child back into JSON
        /// text and parsing it with JsonUtility, so that child must be a JSON object.
        /// </summary>
        public T GetValue<T>(string keyValue)
        {
            if (m_objValue == null)
            {
                return default(T);
            }
    
            if (!m_objValue.ContainsKey(keyValue))
            {
                return default(T);
            }

            object objValue = null;
            if (typeof(T) == typeof(int))
            {
                objValue = m_objValue[keyValue].AsInt();
            }
            else if (typeof(T) == typeof(float))
            {
                objValue = m_objValue[keyValue].AsFloat();
            }
            else if (typeof(T) == typeof(bool))
            {
                objValue = m_objValue[keyValue].AsBool();
            }
            else if (typeof(T) == typeof(string))
            {
                objValue = m_objValue[keyValue].AsString();
            }
            else if (typeof(T) == typeof(double))
            {
                objValue = m_objValue[keyValue].AsDouble();
            }
            else if (typeof(T) == typeof(long))
            {
                objValue = m_objValue[keyValue].AsLong();
            }
            else if (typeof(T) == typeof(uint))
            {
                objValue = m_objValue[keyValue].AsUint();
            }
            else
            {
                return JsonUtility.FromJson<T>(m_objValue[keyValue].ToJson());
            }
            // In every branch that reaches here, objValue holds a boxed value of exactly type T,
            // so the unboxing cast succeeds.
            return (T)objValue;
        }

        /// <summary>
        /// Copies JSON children into fields of pResult by name, including non-public instance
        /// fields. A child stored as a JSON string is parsed back into a tree first, so both nested
        /// and string-encoded forms are accepted. Names with no key in jsonData or no matching
        /// field are skipped.
        /// </summary>
        protected void GetChildJsonData<T>(T pResult, JsonData jsonData, params string[] jdFieldNames)
        {
            if (jdFieldNames == null || jdFieldNames.Length == 0)
            {
                return;
            }
            // When T is object, the field lookup uses the runtime type of pResult; otherwise it
            // uses the static type T.
            Type type = (typeof(T) == typeof(object) && pResult != null) ? pResult.GetType() : typeof(T);
            for (int i = 0; i < jdFieldNames.Length; i++)
            {
                string strFieldName = jdFieldNames[i];
                if (jsonData.ContainsKey(strFieldName) == false)
                {
                    continue;
                }
                JsonData childJd = jsonData[strFieldName];
                if (childJd.IsString)
                {
                    childJd = JsonMapper.ToObject(childJd.AsString());
                }
                FieldInfo pFieldInfo = type.GetField(strFieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.SetField);
                if (pFieldInfo != null)
                {
                    // The field receives the JsonData itself, so it must be declared as JsonData
                    // or a type JsonData can be assigned to.
                    pFieldInfo.SetValue(pResult, childJd);
                }
            }
        }

        /// <summary>
        /// Returns null when the tree or key is missing or the value is not an array. Otherwise it
        /// returns one element per array entry, each parsed with JsonUtility and then patched by
        /// GetChildJsonData.
        /// </summary>
        public List<T> GetValueArray<T>(string strKeyValue, params string[] jdFieldNames)
        {
            if (m_objValue == null)
            {
                return null;
            }
            if (!m_objValue.ContainsKey(strKeyValue))
            {
                return null;
            }
            JsonData jdValue = m_objValue[strKeyValue];
            if (!jdValue.IsArray)
            {
                return null;
            }
            List<T> ret = new List<T>();
            int nCount = jdValue.Count;
            for (int i = 0; i < nCount; i++)
            {
                JsonData childJd = jdValue[i];
                if (childJd == null)
                {
                    continue;
                }
                T tValue = JsonUtility.FromJson<T>(childJd.ToJson());
                if (tValue == null)
                {
                    continue;
                }
                // The element is boxed once, and that same box is both patched and unboxed. When T
                // is a struct, the field writes therefore land in the copy that is added; patching
                // tValue directly would change only a temporary box.
                object boxedValue = tValue;
                GetChildJsonData<object>(boxedValue, childJd, jdFieldNames);
                ret.Add((T)boxedValue);
            }
            return ret;
        }

        /// <summary>
        /// Adds a new key only: an existing key is left untouched and false is returned. Primitives
        /// are stored by round-tripping through ToString and Parse, with float widened to double
        /// and uint to long before storing. Other types are serialized with JsonUtility and parsed
        /// into a nested tree, and the call returns false when that text is empty.
        /// </summary>
        public bool AddValue<T>(string strKeyValue, T objValue)
        {
            if (m_objValue == null)
            {
                return false;
            }
            if (m_objValue.ContainsKey(strKeyValue))
            {
                return false;
            }
            if (typeof(T) == typeof(string))
            {
                var content = objValue as string;
                m_objValue[strKeyValue] = content;
            }
            else if (typeof(T) == typeof(int))
            {
                string nValue = objValue.ToString();
                m_objValue[strKeyValue] = int.Parse(nValue);
            }
            else if (typeof(T) == typeof(double))
            {
                string dValue = objValue.ToString();
                m_objValue[strKeyValue] = double.Parse(dValue);
            }
            else if (typeof(T) == typeof(float))
            {
                string fValue = objValue.ToString();
                m_objValue[strKeyValue] = (double)float.Parse(fValue);
            }
            else if (typeof(T) == typeof(bool))
            {
                string bValue = objValue.ToString();
                m_objValue[strKeyValue] = bool.Parse(bValue);
            }
            else if (typeof(T) == typeof(long))
            {
                string lValue = objValue.ToString();
                m_objValue[strKeyValue] = long.Parse(lValue);
            }
            else if (typeof(T) == typeof(uint))
            {
                string uValue = objValue.ToString();
                m_objValue[strKeyValue] = (long)uint.Parse(uValue);
            }
            else
            {
                string jsonValue = JsonUtility.ToJson(objValue);
                if (jsonValue.Length <= 0)
                {
                    return false;
                }
                JsonData jd = JsonMapper.ToObject(jsonValue);
                if (jd == null)
                {
                    return false;
                }
                m_objValue[strKeyValue] = jd;
            }
            return true;
        }

        /// <summary>
        /// Appends one element to the array under the key, creating an empty array first when the
        /// key is absent. Repeated calls with the same key grow the same array.
        /// </summary>
        public bool AddValueArray<T>(string strKeyValue, T objValue, params string[] jdFieldNames)
        {
            if (m_objValue == null)
            {
                return false;
            }

            if (!m_objValue.ContainsKey(strKeyValue))
            {
                m_objValue[strKeyValue] = new JsonData();
                m_objValue[strKeyValue].SetJsonType(JsonType.Array);
            }

            JsonData jdValue = m_objValue[strKeyValue];
            if (jdValue == null)
            {
                return false;
            }
            string jsonValue = JsonUtility.ToJson(objValue);

            JsonData objData = JsonMapper.ToObject(jsonValue);
            if (objData == null)
            {
                return false;
            }
            // The named JsonData fields are written into the element before it is appended,
            // mirroring GetChildJsonData on read.
            AddChildJsonData<T>(objData, objValue, jdFieldNames);

            jdValue.Add(objData);
            return true;
        }

        /// <summary>
        /// Unlike GetChildJsonData, the field lookup always uses the static type T. Only fields
        /// whose value is a non-null JsonData are copied, and each overwrites any entry of the same
        /// name that JsonUtility produced.
        /// </summary>
        protected void AddChildJsonData<T>(JsonData objData, T structData, params string[] jdFieldNames)
        {
            if (jdFieldNames == null || jdFieldNames.Length == 0)
            {
                return;
            }
            Type type = typeof(T);
            for (int i = 0; i < jdFieldNames.Length; i++)
            {
                string strFieldName = jdFieldNames[i];
                FieldInfo pFieldInfo = type.GetField(strFieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField);
                if (pFieldInfo == null)
                {
                    continue;
                }
                JsonData childJd = (pFieldInfo.GetValue(structData) as JsonData);
                if (childJd == null)
                {
                    continue;
                }
                objData[strFieldName] = childJd;
            }
        }


        public bool CheckKey(string strKeyValue)
        {
            if (m_objValue == null)
            {
                return false;
            }
            return m_objValue.ContainsKey(strKeyValue);
        }

    }

}

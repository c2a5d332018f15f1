/*
 * Fills fields of T from a flat JSON object, matching JSON keys to field names through reflection.
 * Each value is converted from its text form by GetPrimitiveTypeValue.
 */
using LitJson;
using System;
using System.Reflection;

namespace Common
{
	public class SerializeUtility
	{
		public static T SetClassFiledFromJson<T>(string json, T obj = default(T)) 
		{
			if (obj == null)
				obj = default(T);
			JsonData jsonData = JsonMapper.ToObject(json);
			Type type = typeof(T);
			FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
			foreach (FieldInfo field in fields)
			{
				if (jsonData.ContainsKey(field.Name))
				{
					// Every value passes through its string form, so only enums, strings and types
					// that Convert.ChangeType accepts work. Nested objects or arrays make
					// ChangeType throw.
					object value = GetPrimitiveTypeValue(field.FieldType, jsonData[field.Name].ToString());
					if (obj == null && !field.IsStatic)
						obj = (T)Activator.CreateInstance(typeof(T), true);
					field.SetValue(obj, value);
				}
			}

			return obj;
		}

		public static object GetPrimitiveTypeValue(Type type, string strValue)
		{
			object value = null;
			if (type.IsEnum)
			{
				// Enum.Parse throws on a name it does not know, and the exception propagates out
				// of SetClassFiledFromJson.
				value = Enum.Parse(type, strValue);
			}
			else if (type == typeof(string))
			{
				if (string.IsNullOrEmpty(strValue))
					value = string.Empty;
				else
					value = Convert.ChangeType(strValue, type);
			}
			else
			{
				if (!string.IsNullOrEmpty(strValue))
					value = Convert.ChangeType(strValue, type);
			}

			return value;
		}
	}
}

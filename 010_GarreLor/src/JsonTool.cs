/*
 * Wraps Newtonsoft.Json with one shared settings object built once in the static constructor:
 * property names become lower snake case and dates use an ISO pattern with optional fraction and
 * zone. ToJson returns "" instead of throwing, and FromJson returns default(T) unless the text
 * passes JsonValidate's bracket check.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace GarreLor
{
    class JsonTool
	{
		private static readonly JsonSerializerSettings settings;

		static JsonTool()
		{
			JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings();
			jsonSerializerSettings.ContractResolver = new TaldanexDefaultContractResolver();
			jsonSerializerSettings.Converters = new JsonConverter[]
			{
				new IsoDateTimeConverter
				{
					DateTimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss.FFFK"
				}
			};
			JsonTool.settings = jsonSerializerSettings;
		}

		public static string ToJson(object value)
		{
			string result;
			try
			{
                                result = JsonConvert.SerializeObject(value, Formatting.None, JsonTool.settings);
			}
			catch (Exception arg)
			{
    			    MyDebug.Log("GetJson Error:" + arg.Message, LogType.ERROR);
				result = "";
			}
			return result;
		}

		public static T FromJson<T>(string json)
		{
			if (!JsonValidate.IsJsonStart(json))
			{
                return default(T);
			}
			return JsonConvert.DeserializeObject<T>(json, JsonTool.settings);
		}

		public class TaldanexDefaultContractResolver : DefaultContractResolver
		{
			protected override string ResolvePropertyName(string propertyName)
			{
				return this.ToLowerCaseWithUnderscores(propertyName);
			}

			/// <summary>
			/// Converts PascalCase to lower snake case: an underscore goes before a capital only
			/// when the previous character was neither a capital nor an underscore, and a leading
			/// underscore is dropped. Examples: "ResourceId" gives "resource_id", "MD5Code" gives
			/// "md5_code", "_Id" gives "id"; an input of only "_" comes back unchanged.
			/// </summary>
			private string ToLowerCaseWithUnderscores(string input)
			{
				string result;
				if (input == null)
				{
					result = null;
				}
				else
				{
					int length = input.Length;
					StringBuilder stringBuilder = new StringBuilder(length * 2);
					int count = 0;
					bool flag = false;
					for (int i = 0; i < length; i++)
					{
						char c = input[i];
						if (i > 0 || c != '_')
						{
							if (char.IsUpper(c))
							{
								if (!flag && count > 0 && stringBuilder[count - 1] != '_')
								{
									stringBuilder.Append('_');
									count++;
								}
								c = char.ToLower(c);
								flag = true;
							}
							else
							{
								flag = false;
							}
							stringBuilder.Append(c);
							count++;
						}
					}
					string text = stringBuilder.ToString();
					if (text.Length <= 0)
					{
						result = input;
					}
					else
					{
						result = text;
					}
				}
				return result;
			}
		}
	}
}

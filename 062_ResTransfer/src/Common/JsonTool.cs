/*
 * Wraps Json.NET for the transfer code. FromJson deserializes only text that passes
 * JsonValidate.IsJsonStart, using shared settings whose contract resolver maps property names to
 * lowercase-with-underscores form and whose date converter fixes an ISO-style format. ToJson calls
 * SerializeObject without those settings, so it uses the library defaults. If serialization
 * throws, ToJson logs the message and returns an empty string. The static constructor builds the
 * settings once, before either method runs.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace ResTransfer.Common
{
    internal class JsonTool : object
    {
        public class TaldanexDefaultContractResolver : DefaultContractResolver
        {

            /// <summary>
            /// Applied to every property the resolver maps, so a member named FileSize matches the
            /// JSON key file_size.
            /// </summary>
            protected override string ResolvePropertyName(string propertyName)
            {
                return ToLowerCaseWithUnderscores(propertyName);
            }

            private string ToLowerCaseWithUnderscores(string input)
            {
                if (input == null)
                {
                    return null;
                }

                int length = input.Length;
                StringBuilder resultBuilder = new StringBuilder(length * 2);

                int resultLength = 0;
                bool wasPrevUpper = false;

                for (var i = 0; i < length; i++)
                {
                    char current = input[i];

                    // Only a leading underscore is dropped. Underscores later in the name are
                    // kept.
                    if (i == 0 && current == '_')
                    {
                        continue;
                    }

                    if (char.IsUpper(current))
                    {
                        // Add an underscore when we find the start of an acronym or name segment
                        if (!wasPrevUpper && resultLength > 0 && resultBuilder[resultLength - 1] != '_')
                        {
                            resultBuilder.Append('_');
                            resultLength++;
                        }

                        current = char.ToLower(current);
                        wasPrevUpper = true;
                    }
                    else
                    {
                        wasPrevUpper = false;
                    }

                    resultBuilder.Append(current);
                    resultLength++;
                }
                // The result is empty only for an empty input or a lone '_'. In that case the
                // input is returned unchanged.
                if (resultLength > 0)
                {
                    return resultBuilder.ToString();
                }
                else {
                    return input;
                }

            }
        }

        private static readonly JsonSerializerSettings settings;

        static JsonTool()
        {
            settings = new JsonSerializerSettings();
            settings.ContractResolver = new TaldanexDefaultContractResolver();
            settings.Converters = new List<JsonConverter>
        {
          new IsoDateTimeConverter () { DateTimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss.FFFK" }
        };
        }

        public static string ToJson(System.Object value)
        {
            try
            {
                return JsonConvert.SerializeObject(value);
            }
            catch (Exception ex)
            {
                Debug.LogError("GetJson Error:" + ex.Message);
                return "";
            }
        }

        public static T FromJson<T>(string json)
        {
            // Text not wrapped in braces or brackets, including null and empty text, returns
            // default(T) without calling the deserializer. Malformed text that still passes the
            // check can throw.
            if (JsonValidate.IsJsonStart(json))
            {
                return JsonConvert.DeserializeObject<T>(json, settings);
            }
            else {
                return default(T);
            }
        }
    }
}

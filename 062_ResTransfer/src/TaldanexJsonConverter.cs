/*
 * Converts objects to and from compact JSON with one shared, static set of Newtonsoft settings.
 * ToJson and FromJson pass the same settings, so a name written one way is also expected that way
 * when read back. The nested contract resolver turns member names into lowercase words joined by
 * underscores. The date converter fixes how DateTime values are written.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace ResTransfer
{
    public class TaldanexJsonConverter
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new TaldanexDefaultContractResolver(),
            Converters = new[]
            {
                new IsoDateTimeConverter
                {
                    // FFF drops trailing zeros of the fraction, and the dot too when the fraction
                    // is zero. K writes Z, an offset, or nothing, depending on the DateTime kind.
                    DateTimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss.FFFK"
                }
            },
        };


        public class TaldanexDefaultContractResolver : DefaultContractResolver
        {
            protected override string ResolvePropertyName(string propertyName)
            {
                return ToLowerCaseWithUnderscores(propertyName);
            }

            private string ToLowerCaseWithUnderscores(string input)
            {
                if (input == null) return null;

                int length = input.Length;
                var sb = new StringBuilder(length * 2);
                int writeIndex = 0;
                bool wasUpper = false;
                for (int i = 0; i < length; i++)
                {
                    char c = input[i];
                    // Only an underscore at index 0 is dropped. Later underscores are kept, and
                    // the check on the last written char stops a capital from doubling them.
                    if (i <= 0 && c == '_')
                        continue;

                    if (char.IsUpper(c))
                    {
                        if (!wasUpper && writeIndex > 0 && sb[writeIndex - 1] != '_')
                        {
                            sb.Append('_');
                            writeIndex++;
                        }
                        c = char.ToLower(c);
                        wasUpper = true;
                    }
                    else
                    {
                        wasUpper = false;
                    }
                    sb.Append(c);
                    writeIndex++;
                }
                // Nothing written means the input was empty or just "_", and it is returned
                // unchanged.
                if (writeIndex <= 0) return input;
                return sb.ToString();
            }
        }


        public static string ToJson(object value)
        {
            return JsonConvert.SerializeObject(value, Formatting.None, settings);
        }

        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, settings);
        }
    }
}

/*
 * Wraps Newtonsoft.Json to turn objects into JSON text and back, and turns any error reported
 * during deserialization into an exception.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace MultiLoader
{
    public class JsonConverter
    {
        public static T FromBody<T>(string body)
        {
            bool isError = false;
            string errorMessage = "";
            // Each error is marked handled so deserialization keeps going, but the flag is still
            // raised, so even an error Newtonsoft could skip makes the whole read throw after the
            // call.
            T res = JsonConvert.DeserializeObject<T>(body,//处理错误
                new JsonSerializerSettings
                {
                    Error = (obj, args) =>
                    {  // 错误会被detech到, 在此进行中断
                        args.ErrorContext.Handled = true;
                        // Each later error overwrites this, so only the last message reaches the
                        // exception.
                        errorMessage = args.ErrorContext.Error.Message;
                        isError = true;
                    }
                });

            if (isError)
            {
                throw new Exception(errorMessage);
            }

            return res;
        }
        public static string ToBody<T>(T data)
        {
            return JsonConvert.SerializeObject(data);
        }
    }
}

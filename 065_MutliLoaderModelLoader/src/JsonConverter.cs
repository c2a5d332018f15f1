/*
 * Converts between JSON text and typed objects with Json.NET, and turns deserialization errors
 * into a thrown exception instead of a partial result.
 */
using System;
using Newtonsoft.Json;

namespace MutliLoader.ModelLoader
{
    /// <summary>
    /// 数据类型转换类，用于进行JSON格式数据和结构体的转换
    /// </summary>
    public class JsonConverter
    {
        public static T FromBody<T>(string body) {
            bool isError = false;
            string errorMessage = "";
            // The handler marks each error as handled so parsing goes on, keeps only the latest
            // message, and the throw below then reports that message.
            var result = JsonConvert.DeserializeObject<T>(body, new JsonSerializerSettings {
                Error = (sender, args) => {
                    args.ErrorContext.Handled = true;
                    errorMessage = args.ErrorContext.Error.Message;
                    isError = true;
                },
            });
            if (isError) {
                throw new Exception(errorMessage);
            }
            return result;
        }

        public static string ToBody<T>(T data) {
            return JsonConvert.SerializeObject(data);
        }
    }
}

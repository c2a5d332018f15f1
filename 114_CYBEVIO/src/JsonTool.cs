/*
 * Serializes and deserializes objects with Newtonsoft.Json through one shared settings object. The
 * settings write type names where the declared type differs, skip reference loops and nulls, and
 * register converters for Vector2 and Color. ToJson logs errors and returns an empty string.
 * FromJson first checks that the text is wrapped in matching braces or brackets, and returns the
 * type's default otherwise.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

class Vector2Converter : JsonConverter
{
    public override bool CanConvert(System.Type objectType)
    {
        return objectType == typeof(Vector2);
    }

    public override object ReadJson(JsonReader reader, System.Type objectType,
            object existingValue, JsonSerializer serializer)
    {
        JObject jObject = JObject.Load(reader);
        // A missing or null field becomes 0, so {"x":1} reads as (1, 0).
        float x = ((float?)jObject["x"]).GetValueOrDefault();
        float y = ((float?)jObject["y"]).GetValueOrDefault();
        return new Vector2(x, y);
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        Vector2 v = (Vector2)value;
        // Writes through the VLVector2 wrapper, while ReadJson accepts only an object with x and y
        // keys.
        serializer.Serialize(writer, new VLPaint3D.Common.SerializeObject.VLVector2(v));
    }
}

class ColorConverter : JsonConverter
{
    public override bool CanConvert(System.Type objectType)
    {
        return objectType == typeof(Color);
    }

    public override object ReadJson(JsonReader reader, System.Type objectType,
            object existingValue, JsonSerializer serializer)
    {
        JObject jObject = JObject.Load(reader);
        float r = ((float?)jObject["r"]).GetValueOrDefault();
        float g = ((float?)jObject["g"]).GetValueOrDefault();
        float b = ((float?)jObject["b"]).GetValueOrDefault();
        // A missing alpha becomes 0, so {"r":1,"g":0,"b":0} reads as fully transparent red.
        float a = ((float?)jObject["a"]).GetValueOrDefault();
        return new Color(r, g, b, a);
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        Color v = (Color)value;
        serializer.Serialize(writer, new VLPaint3D.Common.SerializeObject.VLColor(v));
    }
}

class JsonValidate
{
    public static bool IsJsonStart(string json)
    {
        if (!string.IsNullOrEmpty(json))
        {
            // Only CR, LF and space are trimmed: " [1] \n" passes, but "\t{}" fails because the
            // tab remains.
            json = json.Trim('\r', '\n', ' ');
            if (json.Length > 1)
            {
                char first = json[0];
                char end = json[json.Length - 1];
                // Only the outer characters are checked: "{]" fails, while "{x}" passes and is
                // left for the deserializer to reject.
                return first == '{' && end == '}' || first == '[' && end == ']';
            }
        }
        return false;
    }
}

public class JsonTool
{
    /// <summary>
    /// With TypeNameHandling.Auto, a "$type" entry is written wherever the runtime type differs
    /// from the declared one, and it is honoured on read.
    /// </summary>
    private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
    {
        TypeNameHandling = TypeNameHandling.Auto,
        //声明类型名称处理方式（存在多态的情况下，需设置这个）
        ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        //在序列化时忽略循环引用
        NullValueHandling = NullValueHandling.Ignore,
        //T值为null的不序列化
    };

    static JsonTool()
    {
        // The converters are added in the static constructor, so they are in place before the
        // first ToJson or FromJson call.
        settings.Converters.Add(new Vector2Converter());
        settings.Converters.Add(new ColorConverter());
    }

    /// <summary>
    /// 将对象序列化成json
    /// </summary>
    /// <param name="value">要序列化的对象</param>
    /// <returns>序列化后的json</returns>
    public static string ToJson(object value)
    {
        try
        {
            return JsonConvert.SerializeObject(value, settings);
        }
        catch (System.Exception e)
        {
            Debug.LogError("ToJson Error:" + e.Message);
            return "";
        }
    }

    /// <summary>
    /// 将json解析为指定类型的值
    /// </summary>
    /// <typeparam name="T">要解析的类型</typeparam>
    /// <param name="json">被解析的json字符串</param>
    /// <returns>解析后返回的指定值</returns>
    public static T FromJson<T>(string json)
    {
        if (JsonValidate.IsJsonStart(json))
        {
            // Unlike ToJson, there is no catch here, so malformed JSON that passes the bracket
            // check throws to the caller.
            return JsonConvert.DeserializeObject<T>(json, settings);
        }
        return default(T);
    }
}

using Newtonsoft.Json.Linq;

namespace SylaTec
{
    /// <summary>
    /// One config record as the config server returns it (and as it is cached on disk): its id, name,
    /// version, update time and the config text; other keys (local counters) are kept as they come.
    /// </summary>
    public class ServerConfigData
    {
        private readonly JObject _data;

        public ServerConfigData(JObject data)
        {
            _data = data ?? new JObject();
        }

        public JToken this[string key]
        {
            get => _data[key];
            set => _data[key] = value;
        }

        public string Id
        {
            get => _data["id"]?.ToString();
            set => _data["id"] = value;
        }

        public string Name => _data["name"]?.ToString();

        public int Version => _data["version"]?.ToObject<int>() ?? 0;

        public long UpdateTime => _data["update_time"]?.ToObject<long>() ?? 0;

        /// <summary>
        /// The config itself: a JSON text, or an object whose text is given.
        /// </summary>
        public string Config
        {
            get
            {
                var config = _data["config"];
                if (config == null) return null;
                return config.Type == JTokenType.String ? config.ToString() : config.ToString(Newtonsoft.Json.Formatting.None);
            }
        }

        public JObject GetJObject()
        {
            return _data;
        }
    }
}

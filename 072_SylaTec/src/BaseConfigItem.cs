using System;
using Newtonsoft.Json.Linq;

namespace SylaTec
{
    /// <summary>
    /// A config kept as the server's record (ServerConfigData): read from a cached file or a server
    /// reply, taken only when newer than the one held, its config text parsed by the subclass, and
    /// saved back as the record.
    /// </summary>
    public abstract class BaseConfigItem
    {
        public ServerConfigData Data { get; protected set; }

        public string Id => Data?.Id;

        public int Version => Data?.Version ?? 0;

        public long UpdateTime => Data?.UpdateTime ?? 0;

        public bool ParseFile(string path)
        {
            return ParseJson(FileHelper.ReadAllText(path));
        }

        public bool ParseJson(string json)
        {
            var suc = false;
            if (!string.IsNullOrEmpty(json))
            {
                try
                {
                    suc = ParseData(new ServerConfigData(JObject.Parse(json)));
                }
                catch (Exception e)
                {
                    LogHelper.LogError($"{GetType()} ParseJson Error: {e}");
                }
            }
            return suc;
        }

        public virtual bool ParseData(ServerConfigData updateData)
        {
            var isChangeData = false;
            if (updateData != null && (Data == null || updateData.UpdateTime > Data.UpdateTime))
            {
                Data = updateData;
                isChangeData = ParseConfigData(Data.Config);
            }
            return isChangeData;
        }

        protected abstract bool ParseConfigData(string json);

        public virtual void SaveConfig(string path)
        {
            if (Data != null)
            {
                FileHelper.WriteAllText(path, Data.GetJObject().ToString());
            }
        }
    }
}

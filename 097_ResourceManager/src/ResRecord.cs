using System.IO;
using System.Linq;
using UnityEngine;

namespace ResourceManager
{
    /// <summary>
    /// One resource of a loader: its name (title), resource id (for a local product, its folder), the loaded object
    /// once there is one, its thumbnail, and the local file it was downloaded to.
    /// </summary>
    public class ResRecord
    {
        public string name;
        public string resId;
        public object data;
        public Texture2D thumbnail;
        public string Path;

        public ResRecord(string name, string resId)
        {
            this.name = name;
            this.resId = resId;
        }

        public ResRecord(string name, object data, Texture2D thumbnail, string resId)
        {
            this.name = name;
            this.data = data;
            this.thumbnail = thumbnail;
            this.resId = resId;
        }

        /// <summary>
        /// True when the resource has its data: loaded already, or a local product folder that holds its JSON file.
        /// </summary>
        public bool VerifyResource()
        {
            return data != null || Directory.Exists(resId) && Directory.GetFiles(resId).Any(file => file.EndsWith(".json"));
        }
    }
}

using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GarreLor
{
    /// <summary>
    /// A resource's info from the NDR repository (GET {NdrHost}/v0.6/assets/{id}?include=LC,TI): its files per
    /// variant (tech_info, keyed e.g. "pc_LOD0_U3D{unity version}", "config", "source"), its preview images and its
    /// life cycle (last_update is the version a cached copy is compared with).
    /// </summary>
    public class DownloadBody
    {
        public Dictionary<string, Tech_infoItem> tech_info;

        [JsonProperty("preview")]
        public Dictionary<string, string> preview_info;

        public Life_cycleItem life_cycle;

        /// <summary>
        /// The resource's own properties; "DependList" names the resources it needs.
        /// </summary>
        public JObject custom_properties;

        /// <summary>
        /// The resources this one needs, as "guid", "guid_lod", "guid_style" or "guid_lod_style" (custom_properties' DependList,
        /// as ResTransfer's ResourceInfoData.SetDependResList writes it).
        /// </summary>
        public List<string> GetDependResList()
        {
            List<string> result = new List<string>();
            JArray depends = custom_properties == null ? null : custom_properties["DependList"] as JArray;
            if (depends != null)
            {
                foreach (JToken depend in depends)
                {
                    result.Add((string)depend);
                }
            }
            return result;
        }

        /// <summary>
        /// One file of the resource: where it is on the content server and its size in bytes.
        /// </summary>
        public class Tech_infoItem
        {
            public string location;
            public double size;
        }

        public class Life_cycleItem
        {
            public string last_update;
        }
    }
}

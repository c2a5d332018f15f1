using System.Collections.Generic;
using Newtonsoft.Json;

namespace GarreLor
{
    /// <summary>
    /// A resource's info from the NDR repository (GET {NdrHost}/v0.6/assets/{id}?include=LC,TI): its files per
    /// variant (tech_info, keyed e.g. "pc_LOD0_U3D{unity version}", "config", "source"), its preview images and its
    /// life cycle (last_update is the version a cached copy is compared with).
    /// </summary>
    public class DownloadBody
    {
        public string identifier;

        public Dictionary<string, Tech_infoItem> tech_info;

        [JsonProperty("preview")]
        public Dictionary<string, string> preview_info;

        public Life_cycleItem life_cycle;

        /// <summary>
        /// The resources this one needs, as "guid", "guid_lod", "guid_style" or "guid_lod_style": the values of the
        /// files' requirements of type RESOURCE.
        /// </summary>
        public List<string> GetDependResList()
        {
            List<string> result = new List<string>();
            if (tech_info == null)
            {
                return result;
            }
            foreach (Tech_infoItem item in tech_info.Values)
            {
                if (item == null || item.requirements == null)
                {
                    continue;
                }
                foreach (RequirementItem requirement in item.requirements)
                {
                    if (requirement != null && requirement.type == "RESOURCE" && !string.IsNullOrEmpty(requirement.value) && !result.Contains(requirement.value))
                    {
                        result.Add(requirement.value);
                    }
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
            public string md5;
            public List<RequirementItem> requirements;
        }

        public class RequirementItem
        {
            public string type;
            public string name;
            public string value;
        }

        public class Life_cycleItem
        {
            public string version;
            public string last_update;
        }
    }
}

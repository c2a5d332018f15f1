// Stands in for the scene/theme config service (072's ServerManager, host in Config/ConfigServer/ConnectionConfig.json; paths
// under /v0.1/visitor/ of Server): the 3D scenes and themes listed as their records (scenes/{id}.json, themes/{id}.json: id, name,
// version, update_time, config) filtered by version and update time and paged; how often each scene was used, counted as the
// editor reports it (scenes/used_times.json); the scene labels of a version (labels/{version}.json).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace ResourceServer
{
    internal sealed class SceneService
    {
        private readonly string root;
        private readonly object sync = new object();

        public SceneService(string root)
        {
            this.root = root;
        }

        public void Handle(Exchange exchange, string path)
        {
            Match used = Regex.Match(path, "^/sences/([^/]+)/used_times$");
            Match labels = Regex.Match(path, "^/labels/versions/([^/]+)$");
            string labelsFile = labels.Success ? Path.Combine(root, "labels", labels.Groups[1].Value + ".json") : null;
            if (path == "/sences/used_times" && exchange.Method == "GET")
            {
                JObject times = UsedTimes();
                exchange.Reply(200, Page(exchange, times.Properties().Select(p => new JObject { ["id"] = p.Name, ["used_time"] = p.Value }).ToList()));
            }
            else if (used.Success && exchange.Method == "POST")
            {
                lock (sync)
                {
                    JObject times = UsedTimes();
                    string id = used.Groups[1].Value;
                    times[id] = ((int?)times[id] ?? 0) + ((int?)exchange.JsonBody["count"] ?? 1);
                    Directory.CreateDirectory(Path.GetDirectoryName(UsedTimesFile));
                    File.WriteAllText(UsedTimesFile, times.ToString());
                    exchange.Reply(200, new JObject { ["id"] = id, ["used_time"] = times[id] });
                }
            }
            else if ((path == "/sences" || path == "/themes") && exchange.Method == "GET")
            {
                exchange.Reply(200, Page(exchange, Records(path == "/sences" ? "scenes" : "themes", exchange)));
            }
            else if (labelsFile != null && File.Exists(labelsFile))
            {
                exchange.Reply(200, JObject.Parse(File.ReadAllText(labelsFile)));
            }
            else
            {
                exchange.Error(404, "NOT_FOUND", path);
            }
        }

        /// <summary>
        /// The records of a kind of the version asked for, changed at or after update_time when given, the latest first.
        /// </summary>
        private List<JObject> Records(string kind, Exchange exchange)
        {
            string folder = Path.Combine(root, kind);
            int version = int.Parse(exchange.Query["version"] ?? "1");
            long since = long.Parse(exchange.Query["update_time"] ?? "0");
            return (Directory.Exists(folder) ? Directory.GetFiles(folder, "*.json") : new string[0])
                .Where(file => Path.GetFileName(file) != "used_times.json")
                .Select(file => JObject.Parse(File.ReadAllText(file)))
                .Where(record => ((int?)record["version"] ?? 1) == version && ((long?)record["update_time"] ?? 0) >= since)
                .OrderByDescending(record => (long?)record["update_time"] ?? 0)
                .ToList();
        }

        /// <summary>
        /// The items from $offset, $limit of them at most, with their full count when $count=true.
        /// </summary>
        private static JObject Page(Exchange exchange, List<JObject> all)
        {
            int offset = int.Parse(exchange.Query["$offset"] ?? "0");
            int limit = int.Parse(exchange.Query["$limit"] ?? "20");
            JObject page = new JObject { ["items"] = new JArray(all.Skip(offset).Take(limit)) };
            if (exchange.Query["$count"] == "true")
            {
                page["count"] = all.Count;
            }
            return page;
        }

        private string UsedTimesFile
        {
            get { return Path.Combine(root, "scenes", "used_times.json"); }
        }

        private JObject UsedTimes()
        {
            return File.Exists(UsedTimesFile) ? JObject.Parse(File.ReadAllText(UsedTimesFile)) : new JObject();
        }
    }
}

// Stands in for the NDR resource repository (see Server): resource infos kept as JSON files (assets/{id}.json) that are read,
// searched, listed, created, updated and deleted (writes need a MAC signature from SignIn), upload addresses with a session of
// the content store, coverages, their counts (downloads, likes), and category lists read from categories/{code}.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ResourceServer
{
    internal sealed class Repository
    {
        private static readonly JsonSerializerSettings Plain = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
        private readonly string assets;
        private readonly string categories;
        private readonly object sync = new object();

        public Repository(string assets, string categories)
        {
            this.assets = assets;
            this.categories = categories;
        }

        public void Handle(Exchange exchange, string path, SignIn signIn, ContentStore content)
        {
            Match asset = Regex.Match(path, "^/v0\\.6/assets/([^/]+)$");
            Match upload = Regex.Match(path, "^/v0\\.6/assets/([^/]+)/uploadurl$");
            Match coverages = Regex.Match(path, "^/v0\\.6/([^/]+)/([^/]+)/coverages$");
            Match category = Regex.Match(path, "^/v0\\.8/categories/([^/]+)/datas$");
            Match chapters = Regex.Match(path, "^/v0\\.6/teachingmaterials/([^/]+)/chapters/([^/]+)/subitems$");
            if (path == "/v0.6/assets/actions/query" || path == "/v0.7/assets/actions/query" || path == "/v0.6/teachingmaterials/actions/query")
            {
                Search(exchange);
            }
            else if (path == "/v0.6/assets/list")
            {
                JObject found = new JObject();
                foreach (string id in (exchange.Query["rid"] ?? "").Split(','))
                {
                    JObject body = Load(id.Trim());
                    if (body != null)
                    {
                        found[id.Trim()] = body;
                    }
                }
                exchange.Reply(200, found);
            }
            else if (path == "/v0.6/resources/statisticals/tolist")
            {
                // Each resource's counts asked for (key=downloads&key=likes), as its info keeps them under "statisticals".
                JObject found = new JObject();
                foreach (string id in (exchange.Query["rid"] ?? "").Split(','))
                {
                    JObject body = Load(id.Trim());
                    if (body != null)
                    {
                        JObject counts = new JObject();
                        foreach (string key in exchange.Query.GetValues("key") ?? new string[0])
                        {
                            counts[key] = (long?)body.SelectToken("statisticals." + key) ?? 0;
                        }
                        found[id.Trim()] = counts;
                    }
                }
                exchange.Reply(200, found);
            }
            else if (path == "/v1.0/general/resources_specs")
            {
                JArray found = new JArray();
                foreach (string key in (exchange.Query["keys"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    JObject body = Load(key.Split('|')[0]);
                    if (body != null)
                    {
                        found.Add(body);
                    }
                }
                exchange.Reply(200, found);
            }
            else if (upload.Success)
            {
                string uuid = upload.Groups[1].Value == "none" ? Guid.NewGuid().ToString() : upload.Groups[1].Value;
                exchange.Reply(200, new JObject
                {
                    ["uuid"] = uuid,
                    ["session_id"] = content.NewSession(),
                    ["dist_path"] = "/assets/" + uuid,
                    ["access_method"] = "POST",
                    ["access_url"] = exchange.Request.Url.GetLeftPart(UriPartial.Authority) + "/v0.1/upload",
                    ["preview"] = new JObject()
                });
            }
            else if (coverages.Success)
            {
                JObject body = Load(coverages.Groups[2].Value);
                JArray result = new JArray();
                foreach (JToken coverage in body == null ? new JArray() : (body["coverages"] as JArray ?? new JArray()))
                {
                    result.Add(new JObject
                    {
                        ["identifier"] = Guid.NewGuid().ToString(),
                        ["target_type"] = coverage["target_type"],
                        ["target"] = coverage["target"],
                        ["strategy"] = coverage["strategy"],
                        ["target_title"] = coverage["target_title"],
                        ["resource"] = coverages.Groups[2].Value,
                        ["resource_type"] = coverages.Groups[1].Value
                    });
                }
                exchange.Reply(200, result);
            }
            else if (path == "/v0.6/categories_group_configs/groups")
            {
                // The groups' configs, as categories/groups/{groups}.json lists them, in the language asked when they name one.
                string file = Path.Combine(categories, "groups", exchange.Query["groups"] + ".json");
                string language = exchange.Query["global_lang"];
                JArray all = File.Exists(file) ? JArray.Parse(File.ReadAllText(file)) : new JArray();
                exchange.Reply(200, new JObject { ["items"] = new JArray(all.Where(g => g["language"] == null || (string)g["language"] == language)) });
            }
            else if (path == "/v0.6/categories/relations")
            {
                Relations(exchange, (exchange.Query["patternPath"] ?? "").Split('/'));
            }
            else if (chapters.Success)
            {
                // The teaching material's chapters (its info's "chapters", linked by parent) below the chapter (none: the
                // material itself), all levels, in their order.
                JObject material = Load(chapters.Groups[1].Value);
                List<JToken> all = material?["chapters"]?.ToList() ?? new List<JToken>();
                HashSet<string> within = new HashSet<string> { chapters.Groups[2].Value == "none" ? chapters.Groups[1].Value : chapters.Groups[2].Value };
                JArray found = new JArray(all.Where(c => within.Contains((string)c["parent"]) && within.Add((string)c["identifier"])));
                exchange.Reply(200, new JObject { ["total"] = found.Count, ["items"] = found });
            }
            else if (category.Success)
            {
                Categories(exchange, category.Groups[1].Value);
            }
            else if (asset.Success)
            {
                Asset(exchange, asset.Groups[1].Value, signIn);
            }
            else
            {
                exchange.Error(404, "LC/API_NOT_FOUND", path);
            }
        }

        // GET a resource's info; create (POST), replace (PUT) or delete it with a signed request.
        private void Asset(Exchange exchange, string id, SignIn signIn)
        {
            JObject stored = Load(id);
            if (exchange.Method == "GET")
            {
                if (stored == null)
                {
                    exchange.Error(404, "LC/RESOURCE_NOT_FOUND", "no resource " + id);
                }
                else
                {
                    exchange.Reply(200, stored);
                }
                return;
            }
            exchange.SignedBy = signIn.SignerOf(exchange);
            if (exchange.SignedBy == null)
            {
                exchange.Error(401, "LC/AUTH_DENIED", "a MAC signature of a signed-in user is required");
                return;
            }
            if (exchange.Method == "POST" || exchange.Method == "PUT")
            {
                if (exchange.Method == "PUT" && stored == null)
                {
                    exchange.Error(404, "LC/RESOURCE_NOT_FOUND", "no resource " + id);
                    return;
                }
                JObject body = JsonConvert.DeserializeObject<JObject>(Encoding.UTF8.GetString(exchange.Body), Plain);
                string now = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds).ToString();
                JObject lifeCycle = body["life_cycle"] as JObject ?? new JObject();
                JObject oldLifeCycle = stored == null ? null : stored["life_cycle"] as JObject;
                lifeCycle["create_time"] = oldLifeCycle != null ? oldLifeCycle["create_time"] : now;
                lifeCycle["last_update"] = now;
                if (lifeCycle["creator"] == null || lifeCycle["creator"].Type == JTokenType.Null)
                {
                    lifeCycle["creator"] = exchange.SignedBy;
                }
                body["life_cycle"] = lifeCycle;
                body["identifier"] = id;
                Save(id, body);
                exchange.Reply(stored == null ? 201 : 200, body);
            }
            else if (exchange.Method == "DELETE")
            {
                if (stored == null)
                {
                    exchange.Error(404, "LC/RESOURCE_NOT_FOUND", "no resource " + id);
                    return;
                }
                lock (sync)
                {
                    File.Delete(Path.Combine(assets, id + ".json"));
                }
                exchange.Reply(200, new JObject { ["process_state"] = "resource deleted", ["process_code"] = "LC/DELETE_RESOURCE_SUCCESS" });
            }
            else
            {
                exchange.Error(405, "LC/METHOD_NOT_ALLOWED", exchange.Method);
            }
        }

        // words (in title, description, keywords, tags), category (a taxon code), prop ("field eq value", e.g. status, title),
        // relation (assets/{id}/ or chapters/{id}: what relates to that resource or chapter), tags, coverage (a prefix of one of the resource's); limit=(offset,size).
        private void Search(Exchange exchange)
        {
            string words = (exchange.Query["words"] ?? "").Trim();
            string category = exchange.Query["category"];
            string coverage = exchange.Query["coverage"];
            string tags = exchange.Query["tags"];
            string taxonpath = exchange.Query["taxonpath"]?.TrimEnd('/');
            Match relation = Regex.Match(exchange.Query["relation"] ?? "", "^(?:assets|chapters)/([^/]+)/?$");
            List<string[]> props = new List<string[]>();
            foreach (string prop in exchange.Query.GetValues("prop") ?? new string[0])
            {
                Match condition = Regex.Match(prop, "^\\s*(\\w+)\\s+eq\\s+(.*?)\\s*$");
                if (condition.Success)
                {
                    props.Add(new[] { condition.Groups[1].Value, condition.Groups[2].Value });
                }
            }
            List<JObject> found = new List<JObject>();
            foreach (JObject body in All())
            {
                if ((words.Length == 0 || Text(body).IndexOf(words, StringComparison.OrdinalIgnoreCase) >= 0)
                    && (string.IsNullOrEmpty(category) || body.SelectTokens("categories.*[*].taxoncode").Any(t => (string)t == category))
                    && (string.IsNullOrEmpty(coverage) || !(body["coverages"] is JArray) || !body["coverages"].Any()
                        || body["coverages"].Any(c => ((string)c["target_type"] + "/" + c["target"] + "/" + c["strategy"]).StartsWith(coverage)))
                    && (!relation.Success || body.SelectTokens("relations[*].source").Any(t => (string)t == relation.Groups[1].Value))
                    && (string.IsNullOrEmpty(taxonpath) || body.SelectTokens("categories.*[*].taxonpath").Any(t => (string)t == taxonpath))
                    && (string.IsNullOrEmpty(tags) || tags.Split(',').All(tag => body.SelectTokens("tags[*]").Any(t => (string)t == tag.Trim())))
                    && props.All(p => (string)(p[0] == "status" ? body.SelectToken("life_cycle.status") : body[p[0]]) == p[1]))
                {
                    found.Add(body);
                }
            }
            int offset, size;
            Limit(exchange.Query["limit"], out offset, out size);
            exchange.Reply(200, new JObject
            {
                ["limit"] = exchange.Query["limit"],
                ["total"] = found.Count.ToString(),
                ["items"] = new JArray(found.Skip(offset).Take(size))
            });
        }

        private void Categories(Exchange exchange, string code)
        {
            string file = Path.Combine(categories, code + ".json");
            JArray all = File.Exists(file) ? JArray.Parse(File.ReadAllText(file)) : new JArray();
            string parent = exchange.Query["parent"];
            string words = exchange.Query["words"] ?? "";
            List<JToken> found = all.Where(c => (string.IsNullOrEmpty(parent) || (string)c["parent"] == parent)
                && ((string)c["title"] ?? "").IndexOf(words, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            int offset, size;
            Limit(exchange.Query["limit"], out offset, out size);
            exchange.Reply(200, new JObject
            {
                ["limit"] = exchange.Query["limit"],
                ["total"] = found.Count,
                ["items"] = new JArray(found.Skip(offset).Take(size))
            });
        }

        // patternPath "{pattern}/{code}/...": the relation tree categories/relations/{pattern}.json (items with target.nd_code and
        // their level_items) down to the item of the last code whose ancestors hold the codes before it, in order; its level_items
        // (the pattern alone: the tree's top items) with their own levels, without those not enabled when enable=true is asked.
        private void Relations(Exchange exchange, string[] codes)
        {
            string file = Path.Combine(categories, "relations", codes[0] + ".json");
            JArray items = File.Exists(file) ? JArray.Parse(File.ReadAllText(file)) : null;
            for (int i = 1; items != null && i < codes.Length; i++)
            {
                JToken found = items.SelectTokens("$..[?(@.target.nd_code == '" + codes[i] + "')]").FirstOrDefault();
                items = found?["level_items"] as JArray;
            }
            if (items == null)
            {
                exchange.Reply(200, new JArray());
                return;
            }
            if (exchange.Query["enable"] == "true")
            {
                items = new JArray(items.Where(item => (string)item["enable"] != "false"));
            }
            exchange.Reply(200, new JArray(new JObject { ["level"] = codes.Length, ["items"] = items }));
        }

        private static void Limit(string limit, out int offset, out int size)
        {
            Match match = Regex.Match(limit ?? "", "^\\((\\d+),(\\d+)\\)$");
            offset = match.Success ? int.Parse(match.Groups[1].Value) : 0;
            size = match.Success ? int.Parse(match.Groups[2].Value) : 20;
        }

        private static string Text(JObject body)
        {
            return string.Join("\n", new[] { body["title"], body["description"] }.Select(t => (string)t)
                .Concat(body.SelectTokens("keywords[*]").Select(t => (string)t)).Concat(body.SelectTokens("tags[*]").Select(t => (string)t)));
        }

        private JObject Load(string id)
        {
            string file = Path.Combine(assets, id + ".json");
            lock (sync)
            {
                return id.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && File.Exists(file)
                    ? JsonConvert.DeserializeObject<JObject>(File.ReadAllText(file), Plain) : null;
            }
        }

        private IEnumerable<JObject> All()
        {
            lock (sync)
            {
                if (!Directory.Exists(assets))
                {
                    return new JObject[0];
                }
                return Directory.GetFiles(assets, "*.json").OrderBy(f => f, StringComparer.Ordinal)
                    .Select(f => JsonConvert.DeserializeObject<JObject>(File.ReadAllText(f), Plain)).ToList();
            }
        }

        private void Save(string id, JObject body)
        {
            lock (sync)
            {
                Directory.CreateDirectory(assets);
                File.WriteAllText(Path.Combine(assets, id + ".json"), body.ToString(Formatting.Indented));
            }
        }
    }
}

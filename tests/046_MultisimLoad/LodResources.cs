/*
 * Publishes a resource for the tests' resource server. Each file is written under the server
 * folder, and a metadata JSON lists them under tech_info. Publish returns the new identifier.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using Tests.Resources;
using UnityEngine;

namespace Tests.MultisimLoad
{
    /// <summary>
    /// Resources on the replacement server with several files: one a level of detail ("LOD3" -> the pc file of that
    /// level) and a package config ("config").
    /// </summary>
    public static class LodResources
    {
        public static string Publish(ResourceServerFixture platform, string title, Dictionary<string, byte[]> files)
        {
            // A fresh GUID per call keeps resources with the same title apart.
            string id = Guid.NewGuid().ToString();
            var techInfo = new JObject();
            foreach (KeyValuePair<string, byte[]> file in files)
            {
                // For key "LOD3" and title "wood", the entry key is pc_LOD3_U3D plus the running
                // Unity version, and the file is assets/<id>/LOD3/wood.assetbundle. A "config"
                // file keeps "config" as its key and gets a .json name.
                string key = file.Key == "config" ? "config" : "pc_" + file.Key + "_U3D" + Application.unityVersion;
                string path = "assets/" + id + "/" + file.Key + "/" + title + (file.Key == "config" ? ".json" : ".assetbundle");
                string local = Path.Combine(platform.Folder, "files", path);
                Directory.CreateDirectory(Path.GetDirectoryName(local));
                File.WriteAllBytes(local, file.Value);
                // Each entry records the relative path after a ${ref-path} prefix, and the file's
                // byte length.
                techInfo[key] = new JObject { ["location"] = "${ref-path}/" + path, ["size"] = file.Value.Length };
            }
            var body = new JObject
            {
                ["identifier"] = id,
                ["title"] = title,
                ["tech_info"] = techInfo,
                ["preview"] = new JObject(),
                ["life_cycle"] = new JObject { ["status"] = "CREATED", ["last_update"] = "1700000000000" }
            };
            Directory.CreateDirectory(Path.Combine(platform.Folder, "assets"));
            // The metadata file is assets/<id>.json in the server folder, beside the files folder.
            File.WriteAllText(Path.Combine(platform.Folder, "assets", id + ".json"), body.ToString());
            return id;
        }
    }
}

using System;
using System.IO;
using Newtonsoft.Json.Linq;
using ResourceServer;
using UnityEngine;

namespace Tests.Resources
{
    /// <summary>
    /// The replacement resource server over a new folder, and what the tests put on it.
    /// </summary>
    public sealed class ResourceServerFixture : IDisposable
    {
        public ResourceServerFixture()
        {
            Folder = Path.Combine(Path.GetTempPath(), "resource-server-" + Guid.NewGuid().ToString("N"));
            Server = Server.Start(Folder);
        }

        public Server Server { get; }

        public string Folder { get; }

        /// <summary>
        /// A resource in the repository with one file for this player (pc, LOD0) and, when given, a png preview; its id
        /// (a new one unless given).
        /// </summary>
        public string Publish(string title, string fileName, byte[] file, byte[] preview = null, string id = null)
        {
            id = id ?? Guid.NewGuid().ToString();
            string folder = "assets/" + id;
            Write(folder + "/pc/" + fileName, file);
            JObject body = new JObject
            {
                ["identifier"] = id,
                ["title"] = title,
                ["tech_info"] = new JObject
                {
                    ["pc_LOD0_U3D" + Application.unityVersion] = new JObject { ["location"] = "${ref-path}/" + folder + "/pc/" + fileName, ["size"] = file.Length }
                },
                ["preview"] = new JObject(),
                ["life_cycle"] = new JObject { ["status"] = "CREATED", ["last_update"] = "1700000000000" }
            };
            if (preview != null)
            {
                Write(folder + "/preview/logo.png", preview);
                body["preview"]["png"] = "${ref-path}/" + folder + "/preview/logo.png";
            }
            Directory.CreateDirectory(Path.Combine(Folder, "assets"));
            File.WriteAllText(Path.Combine(Folder, "assets", id + ".json"), body.ToString());
            return id;
        }

        /// <summary>
        /// A scene file SceneMgr (022) loads, a .3dp of one floor, as a resource whose info names it for the scene's config
        /// too; its id.
        /// </summary>
        public string PublishSceneFile()
        {
            string guid = Publish("Hall", "hall.3dp", System.Text.Encoding.UTF8.GetBytes(
                "<obj type=\"LINK3DP\" name=\"SceneRoot\"><obj type=\"EMPTY\" name=\"Floor\" isActive=\"True\"/></obj>"));
            string info = Path.Combine(Folder, "assets", guid + ".json");
            JObject body = JObject.Parse(File.ReadAllText(info));
            body["tech_info"]["config"] = ((JProperty)body["tech_info"].First).Value;
            File.WriteAllText(info, body.ToString());
            return guid;
        }

        /// <summary>
        /// A 3D scene on the scene service (scenes/{id}.json), its scene file the resource guid.
        /// </summary>
        public void PublishScene(string id, string name, string guid)
        {
            Directory.CreateDirectory(Path.Combine(Folder, "scenes"));
            File.WriteAllText(Path.Combine(Folder, "scenes", id + ".json"), new JObject
            {
                ["id"] = id, ["name"] = name, ["version"] = 1, ["update_time"] = 1700000000000,
                ["config"] = new JObject { ["SceneInfo"] = new JObject { ["Guid"] = guid, ["Name"] = name }, ["SceneInfoExtend"] = new JObject { ["Category"] = "3D" } }
            }.ToString());
        }

        /// <summary>
        /// Runs frames until done gives true (20 s and 500 frames at most).
        /// </summary>
        public static void RunFramesUntil(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            for (int frames = 0; !done() && (DateTime.Now < end || frames < 500); frames++)
            {
                PlayerLoopHost.RunFrame();
                System.Threading.Thread.Sleep(2);
            }
        }

        public void Dispose()
        {
            Server.Stop();
        }

        private void Write(string path, byte[] data)
        {
            string file = Path.Combine(Folder, "files", path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, data);
        }
    }
}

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

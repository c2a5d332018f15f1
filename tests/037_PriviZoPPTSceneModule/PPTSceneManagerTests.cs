/*
 * Builds scene folders in a temporary directory, each with a SceneInfo.json holding id, guid, name
 * and load type, plus a config naming the default folder. It then drives the PPTSceneManager
 * singleton through loading, saving, clean-up and a failing scene load. Dispose removes every
 * scene from the singleton and deletes the directory, so the next test starts empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using PriviZo.PPTSceneModule;
using UnityEngine;
using Xunit;

namespace Tests.PPTSceneModuleParts
{
    // The slides' 3D scenes (PPTSceneManager.Instance): the local scene folders and the saved default read, the default
    // written back.
    public class PPTSceneManagerTests : IClassFixture<Tests.Resources.ResFactoryFixture>, IDisposable
    {
        /// <summary>
        /// A unique folder for each test instance, since xUnit creates a new instance for every
        /// test.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "scenes037_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The predicate matches every scene, so all are removed.
            PPTSceneManager.Instance.RemoveItemSceneByPredicate(s => true);
            Directory.Delete(dir, true);
        }

        private void Folder(string id, string name, string loadType = "")
        {
            Directory.CreateDirectory(Path.Combine(dir, "Scenes", id));
            File.WriteAllText(Path.Combine(dir, "Scenes", id, "SceneInfo.json"),
                new JObject { ["Id"] = id, ["Guid"] = "guid-" + id, ["Name"] = name, ["LoadType"] = loadType }.ToString());
        }

        [Fact]
        public void TheLocalScenesAndTheSavedDefaultAreReadAndWrittenBack()
        {
            Folder("sea", "Sea");
            Folder("hill", "Hill");
            Folder("draft", "Draft", "Temp");
            File.WriteAllText(Path.Combine(dir, "PPTSceneConfig.json"), "{\"DefaultScene\":{\"Folder\":\"draft\"}}");
            var listed = new List<string>();
            PPTSceneManager scenes = PPTSceneManager.Instance;

            // With an empty scene folder path nothing is listed. The second call reads all three
            // folders, and the names are sorted before comparing, so listing order is not relied
            // on.
            scenes.LoadConfig(dir, "", s => listed.Add(s.ItemSceneData.Name));
            Assert.Empty(listed);
            scenes.LoadConfig(dir, Path.Combine(dir, "Scenes"), s => listed.Add(s.ItemSceneData.Name));

            Assert.Equal(new[] { "Draft", "Hill", "Sea" }, listed.ToArray().OrderBy());
            // The config's default names the draft folder, and that folder's scene is the default
            // after loading.
            Assert.Equal("draft", scenes.DefaultScene.ItemSceneData.Id);
            Assert.Equal("Sea", scenes.GetSceneByDataGuid("guid-sea").ItemSceneData.Name);
            // A temporary scene is never saved as the default; its folder is cleaned away.
            scenes.SaveConfig(dir);
            Assert.NotEqual("draft", (string)JObject.Parse(File.ReadAllText(Path.Combine(dir, "PPTSceneConfig.json")))["DefaultScene"]["Folder"]);
            scenes.CleanTempSceneFile(Path.Combine(dir, "Scenes"));
            Assert.False(Directory.Exists(Path.Combine(dir, "Scenes", "draft")));

            // A scene that is not on the list reports failure at once.
            bool? loaded = null;
            scenes.LoadScene("nowhere", null, (s, ok) => loaded = ok, null);
            Assert.False(loaded);
        }
    }

    internal static class Sorting
    {
        /// <summary>
        /// Sorts in place by ordinal comparison and returns the same array, giving Draft, Hill, Sea
        /// for the three scenes.
        /// </summary>
        public static string[] OrderBy(this string[] names)
        {
            Array.Sort(names, StringComparer.Ordinal);
            return names;
        }
    }
}

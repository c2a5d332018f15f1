/*
 * Loads 3D models into ItemModel under a page GameObject and checks the import events raised
 * through ModelEventManager. Each test gets its own instance, so the constructor makes a fresh
 * temp folder and subscribes. Dispose unsubscribes, destroys the page and the two singleton
 * objects the loader leaves, and deletes the folder. Create builds the item and waits until a
 * Success or Fail event arrives. The model files are small texts written by Bundle: JSON naming an
 * object and its component types, or plain text for a broken one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PriviZo.Model;
using Tests.Resources;
using UnityEngine;
using Xunit;

namespace Tests.Model
{
    public class ItemModelTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "itemmodel-" + Guid.NewGuid().ToString("N"));
        private readonly GameObject page = new GameObject("Page");
        private readonly List<ModelEventArgs> events = new List<ModelEventArgs>();
        /// <summary>
        /// Kept in a field so Dispose removes the same delegate that was added.
        /// </summary>
        private readonly EventHandler<ModelEventArgs> onImport;

        public ItemModelTests()
        {
            Directory.CreateDirectory(folder);
            onImport = (sender, e) => events.Add(e);
            ModelEventManager.Instance.OnModelEventImport += onImport;
        }

        public void Dispose()
        {
            ModelEventManager.Instance.OnModelEventImport -= onImport;
            UnityEngine.Object.DestroyImmediate(page);
            // The loader and bounds singletons are found by name and destroyed, so the next test
            // does not reuse them.
            UnityEngine.Object.DestroyImmediate(GameObject.Find("(singleton) PriviZo.Model.ThreedModelLoader"));
            UnityEngine.Object.DestroyImmediate(GameObject.Find("(singleton) PriviZo.Model.BoundsManager"));
            Directory.Delete(folder, true);
        }

        private string Bundle(string name, string json)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, json);
            return path;
        }

        private ItemModel Create(ItemDataModel data)
        {
            var item = new ItemModel(data);
            bool created = false;
            // The creation callback must have run by the time Create returns; only the import
            // itself is waited on.
            item.Create(page, () => created = true);
            Assert.True(created);
            ResourceServerFixture.RunFramesUntil(() => events.Exists(e => e.ImportType == ImportTypeEnum.Success || e.ImportType == ImportTypeEnum.Fail));
            return item;
        }

        [Fact]
        public void BundleModelIsLoadedUnderTheItemFittedAndReported()
        {
            string chair = Bundle("chair.ab", "{\"Chair\": {\"components\": [{\"type\": \"UnityEngine.MeshFilter\"}, {\"type\": \"UnityEngine.MeshRenderer\"}]}}");
            var data = new ItemDataModel { AbsolutePath = chair, modelProgres = ItemDataModel.ModelProgres.YES, extData = "slide-3" };

            ItemModel item = Create(data);

            // A good bundle raises StartImport first and Success last. The Success event carries
            // the caller's extData, the item and the file path.
            Assert.Equal(ImportTypeEnum.StartImport, events[0].ImportType);
            ModelEventArgs success = events[events.Count - 1];
            Assert.Equal(ImportTypeEnum.Success, success.ImportType);
            Assert.Equal("slide-3", success.extData);
            Assert.Same(item, success.Item);
            Assert.Equal(chair, success.FilePath);
            Assert.Equal("Model3D", item.Root.name);
            Assert.Same(page.transform, item.Root.transform.parent);
            // The clone of the bundled Chair sits under a root named Model3D. That root is
            // parented to the page and gets a BoxCollider and an AnimationPlayer.
            Transform model = item.Root.transform.Find("Chair(Clone)");
            Assert.NotNull(item.Root.GetComponent<BoxCollider>());
            Assert.NotNull(item.Root.GetComponent<PriviZo.Model.AnimationPlayer>());
            // The root's local rotation is written back into data.originQua.
            Assert.Equal(item.Root.transform.localRotation, data.originQua);
            item.EnableModel(false);
            Assert.False(model.gameObject.activeSelf);
        }

        [Fact]
        public void AModelThatCannotBeLoadedIsReportedAsFailed()
        {
            string gone = Path.Combine(folder, "gone.ab");
            Create(new ItemDataModel { AbsolutePath = gone });
            // A missing file raises a single Fail event, with no StartImport before it.
            Assert.Equal(ImportTypeEnum.Fail, Assert.Single(events).ImportType);
            Assert.Equal(gone, events[0].FilePath);

            // CheckIsExtendFile is judged by extension alone and ignores case: ROBOT.FBX does not
            // exist yet passes, while the missing .ab path does not.
            Assert.True(ItemModel.CheckIsExtendFile(Path.Combine(folder, "ROBOT.FBX")));
            Assert.False(ItemModel.CheckIsExtendFile(gone));
        }

        [Fact]
        public void AModelFileThatIsNoBundleIsReportedAsFailed()
        {
            string broken = Bundle("broken.ab", "not a bundle");
            Create(new ItemDataModel { AbsolutePath = broken });
            // A file that is not a bundle still ends with a Fail event carrying its path; earlier
            // events are not checked.
            Assert.Equal(ImportTypeEnum.Fail, events[events.Count - 1].ImportType);
            Assert.Equal(broken, events[events.Count - 1].FilePath);
        }

        [Fact]
        public void TheModelsAnimationsAreLoadedAndPlayedInOrder()
        {
            string chair = Bundle("chair.ab", "{\"Chair\": {\"components\": [{\"type\": \"UnityEngine.MeshRenderer\"}]}}");
            var wave = new ThreeDModelAnimItemInfo { title = "wave", identifier = "a1", physicPath = "file://" + Bundle("wave.ab", "{\"Wave\": {\"type\": \"UnityEngine.AnimationClip\"}}") };
            var spin = new ThreeDModelAnimItemInfo { title = "spin", identifier = "a2", physicPath = Path.Combine(folder, "spin.ab") };
            var anims = new ThreeDModelAnimInfo("m1", "chair") { defaultAnimItem = wave };
            anims.animItems.Add(wave);
            anims.animItems.Add(spin);
            ItemModel item = Create(new ItemDataModel { AbsolutePath = chair, model3DAnimInfo = anims });
            PriviZo.Model.AnimationPlayer player = item.Root.GetComponent<PriviZo.Model.AnimationPlayer>();
            var logs = new List<string>();
            Application.LogCallback onLog = (text, stack, type) => logs.Add(text);
            Application.logMessageReceived += onLog;
            try
            {
                // Selecting a1 is repeated every frame until "On Anim Select and Play" is logged,
                // so a single select made too early cannot end the wait.
                ResourceServerFixture.RunFramesUntil(() =>
                {
                    player.OnToolAnimSelect("a1");
                    return logs.Contains("On Anim Select and Play");
                });
                bool played = false;

                // spin is passed before wave. The missing spin must be logged before wave plays,
                // and the callback still runs at the end.
                player.PlayAnims(new List<ThreeDModelAnimItemInfo> { spin, wave }, () => played = true);
                ResourceServerFixture.RunFramesUntil(() => played);

                Assert.True(played);
                Assert.Contains("Model does not has this animation:spin", logs);
                Assert.True(logs.IndexOf("Model does not has this animation:spin") < logs.IndexOf("play animation:wave"));
            }
            finally
            {
                Application.logMessageReceived -= onLog;
            }
        }
    }
}

/*
 * Checks that a saved model item is rebuilt from its cached file. A tiny OBJ triangle is first
 * saved into the resource cache, and an item pointing at it by id is then loaded through the scene
 * loader. The test checks the item's path, the import events, the mesh and the fitted size.
 * DependencyInjection must be built over the plugin's assembly before the load, so that the keyed
 * ItemModel factory can be resolved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autofac;
using CalsaVoCommon;
using GarreLor;
using PriviZo.DataProvider.DataConvert;
using PriviZo.Model;
using PriviZo.ModelPlugin;
using Tests.Resources;
using UnityEngine;
using Xunit;

namespace Tests.ModelPlugin
{
    public class ModelFactoryTests : IClassFixture<ResFactoryFixture>
    {
        private readonly ResFactoryFixture resources;

        public ModelFactoryTests(ResFactoryFixture resources)
        {
            this.resources = resources;
        }

        [Fact]
        public void SavedModelItemIsImportedFromItsFileInTheCache()
        {
            // The model file kept in the resource cache under its id, as a saved scene refers to it.
            string file = Path.Combine(resources.Platform.Folder, "tent.obj");
            // Three vertices and one face, so the imported mesh has exactly 3 vertices and its
            // object is named Tent.
            File.WriteAllText(file, "o Tent\nv 0 0 0\nv 4 0 0\nv 0 3 0\nf 1 2 3\n");
            Dictionary<string, string> saved = null;
            // Saving is asynchronous; frames run until the callback hands back a one-entry map
            // from the new id to its cached path.
            ResFactory.Instance.SaveLocalResourceToCache(file, (files, error) => saved = files, null);
            ResourceServerFixture.RunFramesUntil(() => saved != null);
            string id = Assert.Single(saved).Key;
            // AbsolutePath names a path outside the cache, so the assertion on the loaded item
            // shows that the cached file's path replaces it.
            string json = DataConvertUtility.ConvertInstanceToJsonString(new ItemDataModel { ResFile = id, AbsolutePath = "C:/gone/tent.obj" });
            DependencyInjection.Build(new[] { typeof(ModelFactory).Assembly });
            var imports = new List<ImportTypeEnum>();
            EventHandler<ModelEventArgs> onImport = (sender, e) => imports.Add(e.ImportType);
            ModelEventManager.Instance.OnModelEventImport += onImport;
            bool loaded = false;
            GameObject node = null;
            try
            {
                // The key before the bar picks the element factory, and the rest is the serialized
                // item; the callback gives success and the built node.
                CalsaVo.CalsaVo.Instance.Load("ItemModel|" + json, (ok, go) => { loaded = ok; node = go; }, null, null);

                Assert.True(loaded);
                var item = (ItemModel)node.GetComponent<CalsaVo.SceneNodeDataComponent>().Instance;
                Assert.Equal(saved[id], item.Data.AbsolutePath);
                Assert.Equal(new List<ImportTypeEnum> { ImportTypeEnum.StartImport, ImportTypeEnum.Success }, imports);
                MeshFilter tent = item.Root.GetComponentInChildren<MeshFilter>();
                Assert.Equal("Tent", tent.name);
                Assert.Equal(3, tent.sharedMesh.vertexCount);
                // Fitted: the largest side of the model's box is 130 units.
                Vector3 size = Vector3.Scale(item.Root.GetComponent<BoxCollider>().size, item.Root.transform.localScale);
                Assert.Equal(130f, Mathf.Max(size.x, size.y, size.z), 2);
                // Called directly with a null parent and callback, the same keyed factory throws
                // ArgumentNullException instead of building anything.
                Assert.Throws<ArgumentNullException>(() => DependencyInjection.Container.ResolveKeyed<IElementFactory>("ItemModel").Create(json, null, null));
            }
            finally
            {
                // Unsubscribing and destroying both the node and the bounds singleton keep this
                // test's objects out of later tests that share the fixture.
                ModelEventManager.Instance.OnModelEventImport -= onImport;
                UnityEngine.Object.DestroyImmediate(node);
                UnityEngine.Object.DestroyImmediate(GameObject.Find("(singleton) PriviZo.Model.BoundsManager"));
            }
        }
    }
}

/*
 * Tests MultisimLoader.MultiModelLoad against the resource server fixture. Model, texture and
 * package resources are published as LOD files, each described as JSON. Loading a package delivers
 * the model and then puts textures back on its materials as the package config names them. A model
 * without a config is delivered as its plain bundle.
 */
using System.Collections.Generic;
using System.Text;
using GarreLor;
using MultiLoader.Data;
using MultisimLoad;
using Tests.MultisimLoad;
using Tests.Resources;
using UnityEngine;
using Xunit;

namespace Tests.MutliLoaderModelLoader
{
    public class ModelImporterTests : IClassFixture<ResFactoryFixture>
    {
        private readonly ResFactoryFixture resources;

        public ModelImporterTests(ResFactoryFixture resources)
        {
            this.resources = resources;
        }

        private string Publish(string title, string key, string text)
        {
            // Publishes one file under the given key, such as "LOD0" or "config", and returns the
            // new resource id.
            return LodResources.Publish(resources.Platform, title, new Dictionary<string, byte[]> { [key] = Encoding.UTF8.GetBytes(text) });
        }

        [Fact]
        public void APackagedModelIsLoadedAndItsTexturesPutBackOnItsMaterials()
        {
            // The texture bundle holds two textures, "wood" and "rust".
            string textures = Publish("chair-textures", "LOD0", "{\"wood\": {\"type\": \"UnityEngine.Texture2D\"}, \"rust\": {\"type\": \"UnityEngine.Texture2D\"}}");
            string model = Publish("chair", "LOD0", "{\"Chair\": {\"components\": [{\"type\": \"UnityEngine.MeshRenderer\", \"fields\": {\"sharedMaterials\": [\"Body\", \"Legs\"]}}]}}");
            // The config maps material Body's _MainTex to "wood" in the texture resource. Legs has
            // no entry.
            string package = Publish("chair-package", "config", "{\"ModelGuid\": \"" + model + "\", \"ModelName\": \"chair\", \"MatTexDataList\": [{\"MaterialName\": \"Body\", \"TexDic\": {\"_MainTex\": {\"ResourceId\": \"" + textures + "\", \"TextureName\": \"wood\"}}}]}");
            GameObject loaded = null;
            TextureUpdateResult result = null;
            var progress = new List<float>();

            MultisimLoader.MultiModelLoad(package, LODValue.LOD0, progress.Add, data => loaded = data.Get() as GameObject, done => result = done);
            // The texture result is the last callback, so once it arrives the model has been
            // delivered too.
            ResourceServerFixture.RunFramesUntil(() => result != null);

            Assert.Equal("Chair", loaded.name);
            Assert.False(result.bError, result.errorMsg);
            // Dependencies are listed in the order package, model, textures.
            Assert.Equal(new List<string> { package, model, textures }, result.DependResourceIDs);
            Material[] materials = loaded.GetComponent<MeshRenderer>().sharedMaterials;
            Assert.Equal("wood", materials[0].GetTexture("_MainTex").name);
            // Legs has no config entry, so its _MainTex stays empty.
            Assert.Null(materials[1].GetTexture("_MainTex"));
        }

        [Fact]
        public void AModelWithoutPackageConfigIsLoadedAsItsPlainBundle()
        {
            string model = Publish("stool", "LOD0", "{\"Stool\": {\"components\": [{\"type\": \"UnityEngine.MeshRenderer\"}]}}");
            ResLoaderData loaded = null;
            bool texturesUpdated = false;

            // Progress may be null.
            MultisimLoader.MultiModelLoad(model, LODValue.LOD0, null, data => loaded = data, done => texturesUpdated = true);
            ResourceServerFixture.RunFramesUntil(() => loaded != null);

            Assert.Equal("Stool", ((GameObject)loaded.Get()).name);
            // The texture callback has not run by the time the plain model arrives.
            Assert.False(texturesUpdated);
        }
    }
}

/*
 * Publishes small scene packages to the resource server fixture and loads them with
 * MultisimLoader.MultiSceneLoad. The loader reports the loaded root through one callback and the
 * texture update through another. Each package config names a scene resource and lists textures
 * for its materials and lightmaps. Each test swaps LightmapSettings.lightmaps for a known array,
 * then restores the scene's own and destroys the instantiated root.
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

namespace Tests.MultiLoader
{
    public class SceneImporterTests : IClassFixture<ResFactoryFixture>
    {
        private readonly ResFactoryFixture resources;

        public SceneImporterTests(ResFactoryFixture resources)
        {
            this.resources = resources;
        }

        private string Publish(string title, string key, string text)
        {
            // Publishes one resource with a single entry, the key mapped to UTF-8 text, and
            // returns the new resource id.
            return LodResources.Publish(resources.Platform, title, new Dictionary<string, byte[]> { [key] = Encoding.UTF8.GetBytes(text) });
        }

        [Fact]
        public void APackagedSceneIsLoadedAndItsTexturesAndLightmapsPutBack()
        {
            string textures = Publish("hall-textures", "LOD0", "{\"marble\": {\"type\": \"UnityEngine.Texture2D\"}, \"near\": {\"type\": \"UnityEngine.Texture2D\"}, \"far\": {\"type\": \"UnityEngine.Texture2D\"}}");
            string scene = Publish("hall", "LOD0", "{\"SceneRoot\": {\"children\": [{\"name\": \"Floor\", \"components\": [{\"type\": \"UnityEngine.MeshRenderer\", \"fields\": {\"sharedMaterials\": [\"Stone\"]}}]}]}}");
            // Replace fills in the name instead of string.Format, because the JSON's own braces
            // would break a format string.
            string texture = "{\"ResourceId\": \"" + textures + "\", \"TextureName\": \"{0}\"}";
            string package = Publish("hall-package", "config", "{\"PackageData\": {}, \"SceneData\": {\"SceneGuid\": \"" + scene + "\", "
                + "\"MatTexDataList\": [{\"MaterialName\": \"Stone\", \"TexDic\": {\"_MainTex\": " + texture.Replace("{0}", "marble") + "}}], "
                + "\"LightmapDataList\": [{\"NearLightMap\": " + texture.Replace("{0}", "near") + ", \"FarLgihtMap\": " + texture.Replace("{0}", "far") + "}]}}");
            LightmapData[] sceneLightmaps = LightmapSettings.lightmaps;
            // One empty lightmap slot matches the package's single LightmapDataList entry.
            LightmapSettings.lightmaps = new[] { new LightmapData() };
            GameObject root = null;
            TextureUpdateResult result = null;
            try
            {
                // The loaded scene root is placed in the open scene, whose materials and lightmaps then get their textures.
                MultisimLoader.MultiSceneLoad(package, LODValue.LOD0, null, data => root = Object.Instantiate((GameObject)data.Get()), done => result = done);
                ResourceServerFixture.RunFramesUntil(() => result != null);

                Assert.False(result.bError, result.errorMsg);
                // Dependencies are listed in load order: the package, then the scene, then the
                // texture resource.
                Assert.Equal(new List<string> { package, scene, textures }, result.DependResourceIDs);
                Material stone = root.transform.Find("Floor").GetComponent<MeshRenderer>().sharedMaterial;
                Assert.Equal("marble", stone.GetTexture("_MainTex").name);
                // NearLightMap lands in lightmapDir and FarLgihtMap in lightmapColor.
                Assert.Equal("near", LightmapSettings.lightmaps[0].lightmapDir.name);
                Assert.Equal("far", LightmapSettings.lightmaps[0].lightmapColor.name);
            }
            finally
            {
                LightmapSettings.lightmaps = sceneLightmaps;
                Object.DestroyImmediate(root);
            }
        }

        [Fact]
        public void ASceneWhoseLightmapCountDiffersStillReportsItsTextureUpdate()
        {
            string scene = Publish("yard", "LOD0", "{\"SceneRoot\": {\"children\": []}}");
            // The single lightmap entry points at the scene resource itself with a texture named
            // near, which that resource does not list.
            string package = Publish("yard-package", "config", "{\"PackageData\": {}, \"SceneData\": {\"SceneGuid\": \"" + scene + "\", "
                + "\"MatTexDataList\": [], \"LightmapDataList\": [{\"NearLightMap\": {\"ResourceId\": \"" + scene + "\", \"TextureName\": \"near\"}}]}}");
            LightmapData[] sceneLightmaps = LightmapSettings.lightmaps;
            // The scene has no lightmaps but the package lists one, so the counts differ. The done
            // callback must still come, without error.
            LightmapSettings.lightmaps = new LightmapData[0];
            GameObject root = null;
            TextureUpdateResult result = null;
            try
            {
                MultisimLoader.MultiSceneLoad(package, LODValue.LOD0, null, data => root = Object.Instantiate((GameObject)data.Get()), done => result = done);
                ResourceServerFixture.RunFramesUntil(() => result != null);

                Assert.NotNull(result);
                Assert.False(result.bError, result.errorMsg);
            }
            finally
            {
                LightmapSettings.lightmaps = sceneLightmaps;
                Object.DestroyImmediate(root);
            }
        }
    }
}

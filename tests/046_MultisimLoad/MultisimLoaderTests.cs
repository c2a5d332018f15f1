/*
 * Loads published level-of-detail textures through MultisimLoader on the shared resource fixture
 * and checks the order of the per-level callbacks. A single texture steps up from its lowest level
 * to the requested one, and a list arrives one callback per level. A missing level is reported as
 * an error, and only once for a whole list.
 */
using System.Collections.Generic;
using GarreLor;
using MultiLoader.Data;
using MultisimLoad;
using Tests.Resources;
using UnityEngine;
using Xunit;

namespace Tests.MultisimLoad
{
    public class MultisimLoaderTests : IClassFixture<ResFactoryFixture>
    {
        /// <summary>
        /// The fixture is shared across the class, so each test publishes its resources under fresh
        /// ids.
        /// </summary>
        private readonly ResFactoryFixture resources;

        public MultisimLoaderTests(ResFactoryFixture resources)
        {
            this.resources = resources;
        }

        [Fact]
        public void ATextureIsLoadedStepByStepFromTheLowestDetailAndThenAtOnce()
        {
            string id = LodResources.Publish(resources.Platform, "wood", new Dictionary<string, byte[]>
            {
                ["LOD4"] = new Texture2D(2, 2).EncodeToPNG(),
                ["LOD3"] = new Texture2D(8, 4).EncodeToPNG()
            });
            var steps = new List<KeyValuePair<LODValue, int>>();
            var progress = new List<float>();

            // Each callback records the level and the loaded texture's width, 2 for LOD4 and 8 for
            // LOD3, which makes the order of the steps visible.
            MultisimLoader.MultiTextureLoad(id, LODValue.LOD3, progress.Add, data => steps.Add(new KeyValuePair<LODValue, int>(data.lod, data.loadObject.width)));
            ResourceServerFixture.RunFramesUntil(() => steps.Count == 2);

            Assert.Equal(new[] { new KeyValuePair<LODValue, int>(LODValue.LOD4, 2), new KeyValuePair<LODValue, int>(LODValue.LOD3, 8) }, steps);
            Assert.All(progress, p => Assert.InRange(p, 0f, 1f));

            // LOD3 is now the best level loaded: asking for it again loads it alone.
            steps.Clear();
            // This second request passes no progress callback.
            MultisimLoader.MultiTextureLoad(id, LODValue.LOD3, null, data => steps.Add(new KeyValuePair<LODValue, int>(data.lod, data.loadObject.width)));
            ResourceServerFixture.RunFramesUntil(() => steps.Count == 1);
            // Twenty more frames give any further callback time to arrive; only the single LOD3
            // step may appear.
            for (int i = 0; i < 20; i++)
            {
                PlayerLoopHost.RunFrame();
            }
            Assert.Equal(new[] { new KeyValuePair<LODValue, int>(LODValue.LOD3, 8) }, steps);
        }

        [Fact]
        public void ATextureListIsLoadedPerLevelAndAMissingTextureIsAnError()
        {
            string a = LodResources.Publish(resources.Platform, "a", new Dictionary<string, byte[]> { ["LOD4"] = new Texture2D(2, 2).EncodeToPNG() });
            string b = LodResources.Publish(resources.Platform, "b", new Dictionary<string, byte[]> { ["LOD4"] = new Texture2D(4, 4).EncodeToPNG() });
            TextureListLoaderData list = null;

            // Both textures exist at LOD4, so one callback carries both with no error.
            MultisimLoader.MultiTextureListLoad(new List<string> { a, b }, LODValue.LOD4, data => list = data);
            ResourceServerFixture.RunFramesUntil(() => list != null);

            Assert.False(list.bError);
            Assert.Equal(2, list.loadObjects.Count);

            TextureLoaderData missing = null;
            // The LOD4 step clears the captured value, and the LOD3 step, a level that resource a
            // lacks, sets it.
            MultisimLoader.MultiTextureLoad(a, LODValue.LOD3, null, data => missing = data.lod == LODValue.LOD3 ? data : null);
            ResourceServerFixture.RunFramesUntil(() => missing != null);
            Assert.True(missing.bError);
            Assert.Null(missing.loadObject);
        }

        [Fact]
        public void AListLevelThatSeveralTexturesLackIsReportedOnce()
        {
            string a = LodResources.Publish(resources.Platform, "c", new Dictionary<string, byte[]> { ["LOD4"] = new Texture2D(2, 2).EncodeToPNG() });
            string b = LodResources.Publish(resources.Platform, "d", new Dictionary<string, byte[]> { ["LOD4"] = new Texture2D(4, 4).EncodeToPNG() });
            var steps = new List<KeyValuePair<LODValue, bool>>();

            // Neither c nor d has LOD3, so the expected steps are the LOD4 list without error and
            // a single LOD3 error, not one per texture.
            MultisimLoader.MultiTextureListLoad(new List<string> { a, b }, LODValue.LOD3, data => steps.Add(new KeyValuePair<LODValue, bool>(data.lod, data.bError)));
            ResourceServerFixture.RunFramesUntil(() => steps.Count >= 2);
            // The extra frames give a duplicate LOD3 report time to show up in steps before the
            // assertion.
            for (int i = 0; i < 20; i++)
            {
                PlayerLoopHost.RunFrame();
            }

            Assert.Equal(new[] { new KeyValuePair<LODValue, bool>(LODValue.LOD4, false), new KeyValuePair<LODValue, bool>(LODValue.LOD3, true) }, steps);
        }
    }
}

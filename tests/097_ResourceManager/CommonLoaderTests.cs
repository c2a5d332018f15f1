/*
 * Checks that the common loader lists only the online resources of the configured texture
 * category. Publish writes resource description files into the fixture platform's assets folder,
 * where the loader reads them. The category config sets the taxon code and the status to keep, and
 * it is reset to null afterwards so later tests start without it.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using ResourceManager;
using ResTransfer;
using Tests.Resources;
using UniRx;
using Xunit;

namespace Tests.ResourceManager
{
    public class CommonLoaderTests : IClassFixture<ResTransferFixture>
    {
        private readonly ResTransferFixture fixture;

        public CommonLoaderTests(ResTransferFixture fixture)
        {
            this.fixture = fixture;
        }

        private void Publish(string id, string title, string taxonCode, string status)
        {
            // Only the identifier, title, category taxon code and life-cycle status vary; the
            // other sections are empty objects, so each description is complete but carries
            // nothing else.
            var body = new JObject
            {
                ["identifier"] = id,
                ["title"] = title,
                ["categories"] = new JObject { ["texture"] = new JArray(new JObject { ["taxoncode"] = taxonCode }) },
                ["tech_info"] = new JObject(),
                ["preview"] = new JObject(),
                ["life_cycle"] = new JObject { ["status"] = status, ["last_update"] = "1700000000000" }
            };
            Directory.CreateDirectory(Path.Combine(fixture.Platform.Folder, "assets"));
            File.WriteAllText(Path.Combine(fixture.Platform.Folder, "assets", id + ".json"), body.ToString());
        }

        [Fact]
        public void ThePublicLibraryListsTheOnlineResourcesOfItsCategory()
        {
            Publish("tex-1", "walnut", "$RT0301", "ONLINE");
            Publish("tex-2", "linen", "$RT0301", "ONLINE");
            // tex-3 is dropped for its status and tex-4 for its category, which leaves two
            // resources.
            Publish("tex-3", "draft", "$RT0301", "CREATED");
            Publish("tex-4", "steel", "$RT0302", "ONLINE");
            NDR_CategoryUtility.InitNDRConfig(new NDRConfig { CustomTextureID = "$RT0301", ResStatus = (int)ResLifeCycleStatus.ONLINE });
            try
            {
                var loader = new CommonLoader(new CommonLoaderSettings());
                loader.Init(1);
                // A sentinel that no delivered count can equal here, so the wait ends only once
                // the subscription has fired.
                int count = -2;

                loader.OnLoadAllRes().Subscribe(n => count = n);
                ResourceServerFixture.RunFramesUntil(() => count != -2);

                Assert.Equal(2, count);
                Assert.Equal(2, loader.OnGetCacheResourcesCount());
                var titles = loader.GetAllResRecord().ConvertAll(r => r.name);
                titles.Sort();
                Assert.Equal(new List<string> { "linen", "walnut" }, titles);
                int flag;
                string id = loader.GetOneObjectResID(0, out flag);
                // The flag equals the value given to Init; the record order is not fixed, so
                // either online id is accepted.
                Assert.Equal(1, flag);
                Assert.Contains(id, new[] { "tex-1", "tex-2" });
            }
            finally
            {
                NDR_CategoryUtility.InitNDRConfig(null);
            }
        }
    }
}

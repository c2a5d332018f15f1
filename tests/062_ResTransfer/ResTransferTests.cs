/*
 * Drives ResTransferCompontent against a local replacement resource server. The class fixture sets
 * up the singleton with the StreamingAssets config, points its hosts at the server, signs in and
 * gathers the server's log lines. Each test publishes resources, calls the component's callback
 * methods and runs frames until the callbacks fire. It then checks both the results and the
 * server's files under Folder: assets/<id>.json holds resource info and files/ holds stored
 * content. The singleton and the fixture are shared by every test in the class, so each test uses
 * its own titles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using ResTransfer;
using UnityEngine;
using Xunit;

namespace Tests.Resources
{
    /// <summary>
    /// ResTransferCompontent as the program's start sets it up (Init with the StreamingAssets config), its hosts pointed at the
    /// replacement server, signed in as a user there.
    /// </summary>
    public sealed class ResTransferFixture : IDisposable
    {
        public ResTransferFixture()
        {
            Platform = new ResourceServerFixture();
            // Every request line is kept, so a test can check how a request was signed.
            Platform.Server.Logged += line => Log.Add(line);
            ResTransferCompontent transfer = ResTransferCompontent.Instance;
            transfer.Init(Application.streamingAssetsPath + "/");
            transfer.SetNDRHost(Platform.Server.Url);
            transfer.SetCSHost(Platform.Server.Url);
#pragma warning disable CS0618
            transfer.SetUCHost(Platform.Server.Url + "/uc");
            string error = null;
            // The user id is kept for resource life cycles and for checking signatures.
            transfer.Login("tester", "secret", (userId, message) =>
            {
                UserId = userId;
                error = message;
            });
#pragma warning restore CS0618
            // The constructor does not return until the login callback has set its message.
            ResourceServerFixture.RunFramesUntil(() => error != null);
        }

        public ResourceServerFixture Platform { get; }

        public string UserId { get; private set; }

        public List<string> Log { get; } = new List<string>();

        public void Dispose()
        {
            Platform.Dispose();
        }
    }

    public class ResTransferTests : IClassFixture<ResTransferFixture>
    {
        private readonly ResTransferFixture fixture;

        public ResTransferTests(ResTransferFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ResourcesAreSearchedAndADetailIsRead()
        {
            string red = fixture.Platform.Publish("red chair", "red.bin", new byte[] { 1 });
            fixture.Platform.Publish("blue chair", "blue.bin", new byte[] { 2 });
            fixture.Platform.Publish("lamp", "lamp.bin", new byte[] { 3 });
            ResListInfoData found = null;
            ResourceInfoData detail = null;

            // An empty category, the keyword "chair" and page 0 of size 10 match two of the three
            // resources. Their order is not fixed, so titles are sorted before comparing.
            ResTransferCompontent.Instance.GetResListByCategory("", "chair", 0, 10, list => found = list);
            // Both requests are in flight together, and the wait covers both.
            ResTransferCompontent.Instance.GetResDetail(red, info => detail = info);
            ResourceServerFixture.RunFramesUntil(() => found != null && detail != null);

            Assert.True(found.IsSuccess);
            Assert.Equal(2, found.nTotal);
            Assert.Equal(new[] { "blue chair", "red chair" }, found.listRes.Select(r => r.title).OrderBy(t => t));
            Assert.True(detail.IsSuccess);
            Assert.Equal("red chair", detail.title);
            Assert.Equal(red, detail.ResourceID);
        }

        [Fact]
        public void AFileIsUploadedAndAResourceCreatedWithIt()
        {
            string model = Path.Combine(fixture.Platform.Folder, "desk.bin");
            File.WriteAllBytes(model, Encoding.UTF8.GetBytes("desk model"));
            // The file entry names the PC platform, a platform file, LOD0, and a tag made from the
            // Unity version.
            FileInfoData file = new FileInfoData(model, ResPlatform.PC, ResFileType.PLATFORM_FILE, ResLod.LOD0, "U3D" + Application.unityVersion);
            UploadResult uploaded = null;
            ResourceInfoData created = null;
            ResourceInfoData resource = new ResourceInfoData { title = "desk" };
            resource.coverages.Add(new CoverageItem("desks"));
            resource.categoryInfo["res_type"] = new List<CategoryItem> { new CategoryItem("$RA0100") };
            resource.lifeCycle = new LifeCycleItem("v1", fixture.UserId);

            // CreateResource is only called after the upload callback has fired, with the same
            // file entry.
            ResTransferCompontent.Instance.UploadFileToCS(new List<FileInfoData> { file }, result => uploaded = result);
            ResourceServerFixture.RunFramesUntil(() => uploaded != null);
            ResTransferCompontent.Instance.CreateResource(file, resource, result => created = result);
            ResourceServerFixture.RunFramesUntil(() => created != null);

            Assert.True(uploaded.bSuccess, uploaded.ErrMsg);
            // The upload's server path maps to the server's stored copy, whose text must match
            // what was written.
            Assert.Equal("desk model", File.ReadAllText(ServerFile(uploaded.uploadFileResults[0].FileServerPath)));
            Assert.True(created.IsSuccess, created.ErrorMsg);
            Assert.Equal("desk", created.title);
            // The resource's technical info is keyed by the file's tag, and its location leads to
            // the same stored content.
            string location = created.techInfoData[file.GetFileTag()].location;
            Assert.Equal("desk model", File.ReadAllText(ServerFile(location)));
            Assert.True(File.Exists(Path.Combine(fixture.Platform.Folder, "assets", created.ResourceID + ".json")));
        }

        [Fact]
        public void TheSignedInUsersMacSignedHeaderReachesTheServer()
        {
            string id = fixture.Platform.Publish("old lamp", "old.bin", new byte[] { 4 });
            bool? deleted = null;

            ResTransferCompontent.Instance.DeleteResource(id, (success, error) => deleted = success);
            ResourceServerFixture.RunFramesUntil(() => deleted != null);

            Assert.True(deleted);
            // The server logs each request as "METHOD path -> status signed by user". The match
            // shows the delete carried the signed-in user's signature.
            Assert.Contains(fixture.Log, line => line.StartsWith("DELETE ") && line.Contains(id) && line.EndsWith("-> 200 signed by " + fixture.UserId));
            Assert.False(File.Exists(Path.Combine(fixture.Platform.Folder, "assets", id + ".json")));
        }

        [Fact]
        public void TheRelationsOfTwoResourcesThatRelateToEachOtherAreReported()
        {
            string stool = fixture.Platform.Publish("oak stool", "stool.bin", new byte[] { 5 });
            string table = fixture.Platform.Publish("oak table", "table.bin", new byte[] { 6 });
            // The relations are written straight into each resource's info file on disk, in both
            // directions.
            foreach (string[] pair in new[] { new[] { stool, table }, new[] { table, stool } })
            {
                string info = Path.Combine(fixture.Platform.Folder, "assets", pair[0] + ".json");
                JObject body = JObject.Parse(File.ReadAllText(info));
                body["relations"] = new JArray(new JObject { ["source"] = pair[1] });
                File.WriteAllText(info, body.ToString());
            }
            List<string> related = null;

            ResTransferCompontent.Instance.GetResRelations(stool, ids => related = ids);
            ResourceServerFixture.RunFramesUntil(() => related != null);

            Assert.NotNull(related);
            // The report holds both ids; order is not fixed, so both sides are sorted.
            Assert.Equal(new[] { stool, table }.OrderBy(id => id), related.OrderBy(id => id));
        }

        // The stored file of a content path ("${ref-path}/assets/...").
        private string ServerFile(string path)
        {
            // Drops the first path segment, the ${ref-path} prefix. For example,
            // "${ref-path}/assets/x.bin" becomes Folder/files/assets/x.bin.
            return Path.Combine(fixture.Platform.Folder, "files", path.Substring(path.IndexOf('/') + 1));
        }
    }
}

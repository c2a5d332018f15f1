/*
 * Builds avatar roles from XML through CharacterFactory and checks their skeleton, parts, blend
 * shapes, modifiers and saved files. Each test writes or uploads its role data, starts an
 * asynchronous load or change, then pumps frames with ResourceServerFixture.RunFramesUntil until
 * its callback has stored a result. All tests use one AvatarFixture and its resource manager. The
 * age test swaps the style's age config and puts the original back in a finally block, so the
 * change doesn't reach later tests. The serialization tests write and read CharacterInfo or
 * DynamicBoneConfig XML to check that values survive a second save or a change of culture.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HDAvatarEditer;
using Tests.Resources;
using UnityEngine;
using Xunit;
using CharacterInfo = HDAvatarEditer.CharacterInfo;

namespace Tests.HDAvatarEditer
{
    /// <summary>
    /// Every class in this xUnit collection shares one AvatarFixture instance, and none of them
    /// runs in parallel with another.
    /// </summary>
    [Collection(AvatarFixture.Collection)]
    public class CharacterTests
    {
        private readonly AvatarFixture fixture;

        public CharacterTests(AvatarFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Callers pass a part type and then its bundle name. The loader's error list becomes the
        /// assertion message, so a failed build shows why it failed rather than only that the role
        /// is null.
        /// </summary>
        private CharacterBase Build(string name, params string[] parts)
        {
            string xml = Path.Combine(fixture.Res.Platform.Folder, name + ".xml");
            File.WriteAllText(xml, AvatarFixture.RoleXml(name, parts));
            CharacterBase role = null;
            List<string> errors = null;
            bool done = false;
            // The callback only stores what it is given; the load finishes on later frames, which
            // RunFramesUntil pumps until done is set.
            CharacterFactory.LoadRole(xml, 0, true, (ok, r, e) => { role = r; errors = e; done = true; });
            ResourceServerFixture.RunFramesUntil(() => done);
            Assert.True(role != null, errors == null ? "no role" : string.Join("\n", errors));
            return role;
        }

        [Fact]
        public void ARoleIsBuiltFromItsPartsOnOneRetargetedSkeleton()
        {
            // The message joins every init error, so a failed fixture start shows its causes here.
            Assert.True(fixture.InitResult.All(r => r.initSuccess), string.Join("\n", fixture.InitResult.Select(r => r.errorMsg)));
            CharacterBase role = Build("Anna", "Body", "Body01.assetbundle");

            Transform root = role.AvatarRole.RootBone;
            Assert.Equal("Bip_root", root.name);
            RolePartObj body = role.AvatarRole.ModelsInBody.Single(p => p.PartName == "Body");
            SkinnedMeshRenderer skin = body.model.GetComponent<SkinnedMeshRenderer>();
            // The body's skin bones, mapped through AvatarFixture.BoneName, must be exactly Pelvis
            // then Spine in that order.
            Assert.Equal(new[] { "Bip001 Pelvis", "Bip001 Spine" }, skin.bones.Select(AvatarFixture.BoneName));
            // Every bone lies under the role's root, so the part was bound to the role skeleton
            // and not to bones of its own.
            Assert.All(skin.bones, b => Assert.True(b.IsChildOf(root)));
            Assert.Equal(3, skin.sharedMesh.vertexCount);
            // An Animator avatar must exist for the built skeleton.
            Assert.NotNull(role.AvatarRole.GetComponent<Animator>().avatar);
        }

        [Fact]
        public void AShoeDownloadedForTheRoleIsCombinedOntoItsSkeleton()
        {
            CharacterBase role = Build("Bea", "Body", "Body01.assetbundle");
            // The shoe role XML is put on the fixture's server under config_realistic, and the
            // returned id is what the change requests.
            string shoe = fixture.Put("Shoe01.xml", "config_realistic", System.Text.Encoding.UTF8.GetBytes(AvatarFixture.RoleXml("Shoe01", "Shoe", "Shoe01.assetbundle")));
            // This sentinel tells "callback not run yet" apart from a null error, which means
            // success.
            string error = "not finished";
            role.ChangeEditorShoes(new ResId(shoe, "Shoe01.xml", "XmlFile"), e => error = e);
            ResourceServerFixture.RunFramesUntil(() => error != "not finished");

            Assert.Null(error);
            // Sorting makes the check independent of the order the parts are stored in; the shoe
            // is added beside the body.
            Assert.Equal(new[] { "Body", "Shoe" }, role.CharacterSerializedata.RoleParts.Select(p => p.type).OrderBy(t => t));
            SkinnedMeshRenderer skin = role.AvatarRole.ModelsInBody.Single(p => p.PartName == "Shoe").model.GetComponent<SkinnedMeshRenderer>();
            Assert.All(skin.bones, b => Assert.True(b.IsChildOf(role.AvatarRole.RootBone)));
            Assert.Equal(2, role.AvatarRole.ModelsInBody.Count);
        }

        [Fact]
        public void ATemplateWithAShoeDressesTheRoleAndCallsBack()
        {
            CharacterBase role = Build("Gina", "Body", "Body01.assetbundle");
            string template = Path.Combine(fixture.Res.Platform.Folder, "ShoeTemplate.xml");
            File.WriteAllText(template, AvatarFixture.RoleXml("ShoeTemplate", "Shoe", "Shoe01.assetbundle"));
            // A nullable result lets null mean "no callback yet" and keeps it apart from a false
            // outcome.
            bool? result = null;
            role.TemplateRecover(template, false, ok => result = ok);
            ResourceServerFixture.RunFramesUntil(() => result != null);

            Assert.True(result);
            Assert.Equal(new[] { "Body", "Shoe" }, role.CharacterSerializedata.RoleParts.Select(p => p.type).OrderBy(t => t));
            Assert.Equal(2, role.AvatarRole.ModelsInBody.Count);
        }

        [Fact]
        public void AShoeLiftRaisesTheSkeletonByItsShareOfTheLiftFile()
        {
            CharacterBase role = Build("Eva", "Body", "Body01.assetbundle");
            // The path is relative to the root bone.
            Transform spine = role.AvatarRole.RootBone.Find("Bip001/Bip001 Pelvis/Bip001 Spine");
            Vector3 before = spine.localPosition;
            bool done = false;
            role.ModifyShoesInfo(0.5f, () => done = true);
            ResourceServerFixture.RunFramesUntil(() => done);

            // The spine is looked up again so the check reads whatever bone sits under the root
            // after the change.
            spine = role.AvatarRole.RootBone.Find("Bip001/Bip001 Pelvis/Bip001 Spine");
            Assert.Equal(before.y + 0.05f, spine.localPosition.y, 4);
            // The change is also recorded as a ShoesInfo modifier in the serialized data, naming
            // its blend-shape delta.
            var lift = (ModifierDataShoesInfo)role.CharacterSerializedata.Modifierdatalist.Single(m => m.Type == MODIFIER_TYPE.ShoesInfo);
            Assert.Equal("ShoeLift_BS", lift.MeshDeltaName);
        }

        [Fact]
        public void APartKeepsItsGivenBlendShapeThroughARebuildAndGetsItBackAfterTemporaryShapes()
        {
            CharacterBase role = Build("Cleo", "Body", "Body01.assetbundle");
            Vector3[] up = { Vector3.up, Vector3.up, Vector3.up };
            // Given shapes are keyed by part name; a weight of 0.5 shows up on the renderer as 50,
            // in the renderer's 0–100 scale.
            role.ExtraBSInfos["Body"] = new List<BlendShapeData> { new BlendShapeData { Name = "Smile", DeltaVertices = up, DeltaNormals = new Vector3[3], DeltaTangents = new Vector3[3], Weight = 0.5f } };
            bool done = false;
            // The body is rebuilt from the same local bundle (empty net id), and the given Smile
            // shape must be re-applied to it.
            role.ChangeBodyParts(new[] { new ResId("", "Body01.assetbundle") }, () => done = true);
            ResourceServerFixture.RunFramesUntil(() => done);

            SkinnedMeshRenderer skin = role.AvatarRole.ModelsInBody.Single(p => p.PartName == "Body").model.GetComponent<SkinnedMeshRenderer>();
            Assert.Equal(0, skin.sharedMesh.GetBlendShapeIndex("Smile"));
            Assert.Equal(50f, skin.GetBlendShapeWeight(0));
            // A temporary shape is added after Smile and gets index 1; a weight of 1 reads back as
            // 100.
            int frown = role.AvatarRole.AddBlendShape("Body", "Frown", up, new Vector3[3]);
            role.AvatarRole.SetBlendShapeWeight("Body", frown, 1f);
            Assert.Equal(100f, skin.GetBlendShapeWeight(1));
            // Clearing the temporary shapes must leave only Smile, with its weight of 50 restored.
            role.AvatarRole.ClearBlendShapesForModify();
            Assert.Equal(1, skin.sharedMesh.blendShapeCount);
            Assert.Equal(50f, skin.GetBlendShapeWeight(skin.sharedMesh.GetBlendShapeIndex("Smile")));
        }

        [Fact]
        public void AnAgedRoleGetsTheOldTextureItsStyleListsForItsBody()
        {
            // The style's age config (as its database gives it): the body's main texture, young and old.
            DEFORMATIONCONFIG config = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleConfig(AvatarFixture.Style, "Woman");
            // The original config is kept so the finally block can put it back on the shared
            // resource manager.
            ModelAgeInfo given = config.AllModelAgeConfig;
            // One Body entry maps _MainTex to a young and an old bundle, with a blend weight of 1
            // for that texture.
            config.AllModelAgeConfig = new ModelAgeInfo
            {
                AgeMorphInfo = new List<ModelAgeMorphInfo> { new ModelAgeMorphInfo { BodyPart = "Body", morphName = "", dmapID = "",
                    texes = new List<KeyValuePair<string, KeyValuePair<Texture2D, Texture2D>>>(),
                    texesPath = new List<KeyValuePair<string, KeyValuePair<string, string>>> { new KeyValuePair<string, KeyValuePair<string, string>>("_MainTex", new KeyValuePair<string, string>("BodyYoung.assetbundle", "BodyOld.assetbundle")) } } },
                blendWeights = new List<KeyValuePair<string, float>> { new KeyValuePair<string, float>("_MainTex", 1f) }
            };
            try
            {
                string xml = Path.Combine(fixture.Res.Platform.Folder, "Iris.xml");
                File.WriteAllText(xml, AvatarFixture.RoleXml("Iris", "Body", "Body01.assetbundle"));
                var info = new CharacterInfo();
                // DeserializeCharacterInfo returns null when it succeeds, so this assertion checks
                // the read worked.
                Assert.Null(CharacterInfo.DeserializeCharacterInfo(xml, ref info));
                info.Modifierdatalist.Add(new ModifierDataRoleConfig { physiqueType = "Woman" });
                // The physique and an age of 70 are added to the file before it is saved again and
                // loaded.
                info.Modifierdatalist.Add(new ModifierDataAge { Age = 70f, AgeID = 0 });
                info.SerializeCharacterData(xml);
                CharacterBase role = null;
                bool done = false;
                CharacterFactory.LoadRole(xml, 0, true, (ok, r, e) => { role = r; done = true; });
                ResourceServerFixture.RunFramesUntil(() => done);

                // Each Single asserts exactly one age data, one age part and one texture group;
                // the old bundle's texture must be the one chosen.
                AgeTextureGroup texture = role.Data.AgeDatas.Datas.Single().Value.AgeDatas.Single().AgeParts.Single().textureGroups.Single();
                Assert.Equal("_MainTex", texture.texName);
                Assert.Equal("BodyOld", texture.modTex.name);
            }
            finally
            {
                config.AllModelAgeConfig = given;
            }
        }

        [Fact]
        public void ABatchOfNetAndLocalIdsIsDownloadedAndItsByteFileFoundInTheCache()
        {
            // Three bytes are put on the server as source_realistic; the returned id is fetched as
            // a ByteFile.
            string bytes = fixture.Put("Extra.bytes", "source_realistic", new byte[] { 1, 2, 3 });
            RequestCharacterInfo info = null;
            // The batch mixes one net-only id with no local name and one local-only id; the
            // callback receives the whole request.
            HDAvartarModule.HDModuleHandle.ResMgr.LoadResByGuidList(new List<ResId> { new ResId(bytes, null, "ByteFile"), new ResId("", "Shoe01.assetbundle") },
                AvatarFixture.Style, 0, r => info = r);
            ResourceServerFixture.RunFramesUntil(() => info != null);

            // Both downloads must finish without an error.
            Assert.Equal(2, info.downLoadList.Count(d => string.IsNullOrEmpty(d.Error)));
            // The cached copy found by net id must hold exactly the uploaded bytes.
            string path = HDAvartarModule.HDModuleHandle.ResMgr.GetResLocalPath(new ResId(bytes, null, "ByteFile"), AvatarFixture.Style, 0);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(path));
        }

        [Fact]
        public void ASavedRoleKeepsItsPartsAndResourcesAndBuildsAgainFromTheLibrary()
        {
            CharacterBase role = Build("Dora", "Body", "Body01.assetbundle");
            string saved = Path.Combine(fixture.Res.Platform.Folder, "saved", "Dora2.xml");
            // The "saved" subfolder is created before saving into it.
            Directory.CreateDirectory(Path.GetDirectoryName(saved));
            role.SaveRole(AvatarFixture.Style, saved, "", "casual,red");

            var info = new CharacterInfo();
            Assert.Null(CharacterInfo.DeserializeCharacterInfo(saved, ref info));
            Assert.Equal("Dora2", info.RoleName);
            Assert.Equal("Skeleton_Woman.assetbundle", info.SkeltonGuid);
            Assert.Equal("Body01.assetbundle", info.RoleParts.Single().RolepartPath);
            // The saved resource list records the bundle together with the full name of the loader
            // type that loaded it.
            Assert.Contains(info.ResInfoList, r => r.resid.LocalResName == "Body01.assetbundle" && r.LoaderName == typeof(BodyPartLoaderWorker).FullName);
            Assert.Equal(new[] { "casual", "red" }, File.ReadAllLines(Path.ChangeExtension(saved, ".tag")));
            // The saved XML is uploaded and loaded again by its net id, so the second build uses
            // only what the file recorded.
            string id = fixture.Put("Dora2.xml", "config_realistic", File.ReadAllBytes(saved));
            bool done = false;
            CharacterBase again = null;
            CharacterFactory.LoadRole(new ResId(id, "", "XmlFile"), 0, false, (ok, r, e) => { again = r; done = true; });
            ResourceServerFixture.RunFramesUntil(() => done);
            Assert.Equal("Body", again.AvatarRole.ModelsInBody.Single().PartName);
        }

        [Fact]
        public void ABoneAdjustmentOfAnOldRoleFileKeepsItsValueWhenTheRoleIsSavedAgain()
        {
            string path = Path.Combine(fixture.Res.Platform.Folder, "Old.xml");
            var old = new CharacterInfo { RoleName = "Old" };
            // An old-format bone adjustment: x of 0.5 with a range of 0 to 2 and version "1.0".
            old.Modifierdatalist.Add(new ModifierDataAdjustBone { BoneName = "Bip001 Spine", modifyParam = new Vector3(0.5f, 0.5f, 0.5f), minValue = Vector3.zero, maxValue = new Vector3(2f, 2f, 2f), version = "1.0" });
            old.SerializeCharacterData(path);
            var first = new CharacterInfo();
            Assert.Null(CharacterInfo.DeserializeCharacterInfo(path, ref first));
            // Read and written a second time; after the final read, x must be 1 to four decimal
            // places.
            first.SerializeCharacterData(path);
            var again = new CharacterInfo();
            Assert.Null(CharacterInfo.DeserializeCharacterInfo(path, ref again));

            var bone = (ModifierDataAdjustBone)again.Modifierdatalist.Single();
            Assert.Equal(1f, bone.modifyParam.x, 4);
        }

        [Fact]
        public void ASkinColourKeepsItsValueWhenTheRoleIsSavedTwice()
        {
            string path = Path.Combine(fixture.Res.Platform.Folder, "Tan.xml");
            var info = new CharacterInfo { RoleName = "Tan" };
            info.Modifierdatalist.Add(new ModifierDataSkinColor(new Color(0.5f, 0.25f, 0.75f, 1f)));
            info.SerializeCharacterData(path);
            // Saving twice over the same path must still read back green as 0.25.
            info.SerializeCharacterData(path);
            var loaded = new CharacterInfo();
            Assert.Null(CharacterInfo.DeserializeCharacterInfo(path, ref loaded));

            var skin = (ModifierDataSkinColor)loaded.Modifierdatalist.Single();
            Assert.Equal(0.25f, skin.modCol.g, 4);
        }

        [Fact]
        public void ADynamicBoneConfigSavedWithADecimalPointReadsTheSameWhereTheDecimalMarkIsAComma()
        {
            var saved = new DynamicBoneConfig { m_Damping = 0.1f, m_DampingDistrib = new Keyframe[0], m_ElasticityDistrib = new Keyframe[0],
                m_StiffnessDistrib = new Keyframe[0], m_InertDistrib = new Keyframe[0], m_RadiusDistrib = new Keyframe[0] };
            var doc = new System.Xml.XmlDocument();
            // The thread's culture is kept and restored in finally, so later tests on this thread
            // keep their number format.
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            var loaded = new DynamicBoneConfig();
            try
            {
                // The config is written where the decimal mark is a point and read where it is a
                // comma; 0.1 must parse to the same float.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                saved.SerializeToXmlNode(ref doc, doc);
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                loaded.DeserializeFromXmlNode(doc.DocumentElement);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.Equal(0.1f, loaded.m_Damping);
        }
    }
}

using System.Collections.Generic;
using System.IO;
using System.Linq;
using HDAvatarEditer;
using Tests.Resources;
using UnityEngine;
using Xunit;

namespace Tests.HDAvatarEditer
{
    public class CharacterTests : IClassFixture<AvatarFixture>
    {
        private readonly AvatarFixture fixture;

        public CharacterTests(AvatarFixture fixture)
        {
            this.fixture = fixture;
        }

        private CharacterBase Build(string name, params string[] parts)
        {
            string xml = Path.Combine(fixture.Res.Platform.Folder, name + ".xml");
            File.WriteAllText(xml, AvatarFixture.RoleXml(name, parts));
            CharacterBase role = null;
            List<string> errors = null;
            bool done = false;
            CharacterFactory.LoadRole(xml, 0, true, (ok, r, e) => { role = r; errors = e; done = true; });
            ResourceServerFixture.RunFramesUntil(() => done);
            Assert.True(role != null, errors == null ? "no role" : string.Join("\n", errors));
            return role;
        }

        [Fact]
        public void ARoleIsBuiltFromItsPartsOnOneRetargetedSkeleton()
        {
            Assert.True(fixture.InitResult.All(r => r.initSuccess), string.Join("\n", fixture.InitResult.Select(r => r.errorMsg)));
            CharacterBase role = Build("Anna", "Body", "Body01.assetbundle");

            Transform root = role.AvatarRole.RootBone;
            Assert.Equal("Bip_root", root.name);
            RolePartObj body = role.AvatarRole.ModelsInBody.Single(p => p.PartName == "Body");
            SkinnedMeshRenderer skin = body.model.GetComponent<SkinnedMeshRenderer>();
            Assert.Equal(new[] { "Bip001 Pelvis", "Bip001 Spine" }, skin.bones.Select(AvatarFixture.BoneName));
            Assert.All(skin.bones, b => Assert.True(b.IsChildOf(root)));
            Assert.Equal(3, skin.sharedMesh.vertexCount);
            Assert.NotNull(role.AvatarRole.GetComponent<Animator>().avatar);
        }
    }
}

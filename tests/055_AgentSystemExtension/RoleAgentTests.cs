using System.Collections.Generic;
using System.IO;
using ActionSystemShell;
using HDAvatarEditer;
using Tests.HDAvatarEditer;
using Tests.Resources;
using UnityEngine;
using Xunit;

namespace Tests.AgentSystemExtension
{
    [Collection(AvatarFixture.Collection)]
    public class RoleAgentTests
    {
        private readonly AvatarFixture fixture;

        public RoleAgentTests(AvatarFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void AnAgentScriptPutsAPropOnItsRolesBoneAndTakesItOff()
        {
            string xml = Path.Combine(fixture.Res.Platform.Folder, "Jade.xml");
            File.WriteAllText(xml, AvatarFixture.RoleXml("Jade", "Body", "Body01.assetbundle"));
            CharacterBase role = null;
            CharacterFactory.LoadRole(xml, 0, true, (ok, r, e) => role = r);
            ResourceServerFixture.RunFramesUntil(() => role != null);
            AgentSystemMaster.singleton.ReStart();
            AgentScriptBinder script = AgentScriptBinder.AddBinder(role.gameObject,
                "agent {0} = {}\n" +
                "function {0}:Initialize() self:AddComponent('AgentSystemExtension.AgentComponent_Role') end\n" +
                "function {0}:OnClick() self.Role:AddProp(GameObject('Hat'), 'Bip001 Spine', Vector3(0, 0.2, 0), Vector3(0, 90, 0), Vector3(2, 2, 2)) end\n" +
                "function {0}:OnUnActive() self.Role:RemoveProp('Hat') end");

            script.Execute(AgentScriptBinder.CLICK_FUNC);

            Transform hat = role.AvatarRole.RootBone.Find("Bip001/Bip001 Pelvis/Bip001 Spine/Hat_Bone/Hat");
            Assert.NotNull(hat);
            Assert.Equal(new Vector3(0f, 0.2f, 0f), hat.localPosition);
            Assert.Equal(new Vector3(2f, 2f, 2f), hat.localScale);
            script.Execute(AgentScriptBinder.UNACTIVE_FUNC);
            Assert.False(role.AvatarRole.props.ContainsKey("Hat"));
            AgentSystemMaster.singleton.ReStart();
        }
    }
}

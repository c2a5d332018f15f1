/*
 * Runs agent scripts on avatar roles built from AvatarFixture, and loads the HD avatar plugin as a
 * module. Each agent test restarts the agent system before and after, and attaches a script text
 * with a {0} placeholder. It then fires the script's click and active functions and reads the
 * operations the script stored on its instance table. Cleanup destroys the role and runs one
 * frame, since Unity's Destroy takes effect at the end of a frame. The last test waits for the
 * plugin's start log message, then builds a role by id through the plugin as a custom type
 * factory.
 */
using System.Collections.Generic;
using System.IO;
using ActionSystemShell;
using AgentSystemAction;
using Autofac;
using HDAvatarEditer;
using NLua;
using RenleNix.TomatoModule;
using Tests.HDAvatarEditer;
using Tests.Resources;
using UnityEngine;
using Xunit;

namespace Tests.AgentSystemExtension
{
    // 055 over a role built from the local resource server (047's AvatarFixture): its agent components on the role as an
    // agent script runs them, and its HD avatar module as the module manager loads it, then used as the character factory.
    [Collection(AvatarFixture.Collection)]
    public class AgentSystemExtensionTests
    {
        private readonly AvatarFixture fixture;

        public AgentSystemExtensionTests(AvatarFixture fixture)
        {
            this.fixture = fixture;
        }

        // A role with a body, loaded from its file.
        private CharacterBase LoadRole(string name)
        {
            string xml = Path.Combine(fixture.Res.Platform.Folder, name + ".xml");
            File.WriteAllText(xml, AvatarFixture.RoleXml(name, "Body", "Body01.assetbundle"));
            CharacterBase role = null;
            // The callback's success flag and errors are ignored; the wait ends only when a role
            // object arrives.
            CharacterFactory.LoadRole(xml, 0, true, (ok, r, e) => role = r);
            ResourceServerFixture.RunFramesUntil(() => role != null);
            return role;
        }

        [Fact]
        public void AnAgentScriptPutsAPropOnTheRolesBoneAndFadesItsAudio()
        {
            CharacterBase role = LoadRole("Fay");
            GameObject hat = new GameObject("Hat");
            // Restarting before the script is attached gives it an agent system free of agents
            // from earlier tests.
            AgentSystemMaster.singleton.ReStart();
            try
            {
                // Initialize adds the Role, RoleAudio and RoleAnimation components. OnClick puts
                // the given object on Bip001 Spine at offset (0, 0.1, 0), rotation (0, 90, 0) and
                // scale (2, 2, 2), and starts a fade to 0.2 over 0.5, keeping the operation in
                // self.fade. OnActive removes the prop named Hat.
                AgentScriptBinder script = AgentScriptBinder.AddBinder(role.gameObject,
                    "agent {0} = {}\n" +
                    "function {0}:Initialize() for _, c in ipairs({'Role', 'RoleAudio', 'RoleAnimation'}) do\n" +
                    "  self:AddComponent('AgentSystemExtension.AgentComponent_' .. c) end end\n" +
                    "function {0}:OnClick(hat)\n" +
                    "  self.Role:AddProp(hat, 'Bip001 Spine', Vector3(0, 0.1, 0), Vector3(0, 90, 0), Vector3(2, 2, 2))\n" +
                    "  self.fade = self.RoleAudio:SetVolume(0.2, 0.5)\n" +
                    "end\n" +
                    "function {0}:OnActive() self.Role:RemoveProp('Hat') end");
                script.Execute(AgentScriptBinder.CLICK_FUNC, hat);
                LuaTable table = AgentSystem.AgentSystem.singleton.manager.GetAgentByObj(role.gameObject).insTable;

                // The prop is not put straight on the bone: it goes under an object named
                // Hat_Bone, which is the child of Bip001 Spine.
                Assert.Equal("Hat_Bone", hat.transform.parent.name);
                Assert.Equal("Bip001 Spine", hat.transform.parent.parent.name);
                Assert.True(hat.transform.IsChildOf(role.AvatarRole.RootBone));
                Assert.Equal(new Vector3(0, 0.1f, 0), hat.transform.localPosition);
                Assert.Equal(new Vector3(2, 2, 2), hat.transform.localScale);
                AudioSource audio = role.GetComponentInChildren<AudioSource>();
                PlayerLoopHost.RunFrame();
                PlayerLoopHost.RunFrame();
                // Two frames into the fade, the volume must be above the target 0.2 and below full
                // volume, so it changes gradually rather than jumping.
                Assert.InRange(audio.volume, 0.21f, 0.99f);
                // The fade operation is read back from the agent's Lua table, and once it stops
                // waiting the volume must be exactly 0.2.
                ResourceServerFixture.RunFramesUntil(() => !((ActionOperation)table["fade"]).keepWaiting);
                Assert.Equal(0.2f, audio.volume);

                script.Execute(AgentScriptBinder.ACTIVE_FUNC);
                // hat == null relies on Unity's overloaded equality, which is true once the object
                // has been destroyed.
                Assert.True(hat == null);
            }
            finally
            {
                AgentSystemMaster.singleton.ReStart();
                Object.Destroy(role.gameObject);
                PlayerLoopHost.RunFrame();
            }
        }

        [Fact]
        public void AnAgentScriptPlaysAClipOnTheRoleAndItsOperationEndsWithIt()
        {
            CharacterBase role = LoadRole("Ada");
            // 4410 samples at 44100 Hz on one channel make a clip of 0.1 s.
            AudioClip clip = AudioClip.Create("Hello", 4410, 1, 44100, false, null);
            AgentSystemMaster.singleton.ReStart();
            try
            {
                AgentScriptBinder script = AgentScriptBinder.AddBinder(role.gameObject,
                    "agent {0} = {}\n" +
                    "function {0}:Initialize() self:AddComponent('AgentSystemExtension.AgentComponent_RoleAudio') end\n" +
                    "function {0}:OnClick(clip) self.play = self.RoleAudio:PlayAudioClip(clip, false) end");
                script.Execute(AgentScriptBinder.CLICK_FUNC, clip);
                var play = (ActionOperation)AgentSystem.AgentSystem.singleton.manager.GetAgentByObj(role.gameObject).insTable["play"];

                // Right after the click, the operation is still waiting and the clip is set on the
                // role's AudioSource. It stops waiting once the clip is done.
                Assert.True(play.keepWaiting);
                Assert.Same(clip, role.GetComponentInChildren<AudioSource>().clip);
                ResourceServerFixture.RunFramesUntil(() => !play.keepWaiting);
                Assert.False(play.keepWaiting);
            }
            finally
            {
                AgentSystemMaster.singleton.ReStart();
                Object.Destroy(role.gameObject);
                PlayerLoopHost.RunFrame();
            }
        }

        [Fact]
        public void TheAvatarModuleStartsFromItsSettingsAndBuildsARoleByItsId()
        {
            bool started = false;
            // The listener is added before the module loads, so the start message cannot be
            // missed, and |= keeps started true once the message is seen.
            Application.LogCallback log = (text, stack, type) => started |= text == "Init sccuess!";
            Application.logMessageReceived += log;
            var catalog = new StaticModuleCatalog(new[] { typeof(global::HDAvatarPlugin.HDAvatarPlugin).Assembly });
            // Loaded by name, with no parameter, through a manager built on an empty Autofac
            // container.
            new StaticLoadModuleManager(new StaticLoadModuleInitializer(new ContainerBuilder().Build()), catalog).LoadModule("HDAvatarPlugin", null);
            ResourceServerFixture.RunFramesUntil(() => started);
            Application.logMessageReceived -= log;
            Assert.True(started);

            // The plugin's static instance serves as the factory for role ids.
            CustomTypeInterface.ICustomTypeFactory factory = global::HDAvatarPlugin.HDAvatarPlugin.instance;
            string id = fixture.Put("Gia.xml", "config_realistic", System.Text.Encoding.UTF8.GetBytes(AvatarFixture.RoleXml("Gia", "Body", "Body01.assetbundle")));
            GameObject role = null;
            var progress = new List<float>();
            factory.Load(id, (ok, go) => role = ok ? go : null, progress.Add, null);
            ResourceServerFixture.RunFramesUntil(() => role != null);

            // The build parameter of the built role is the role name Gia, not the server id it was
            // loaded by.
            Assert.Equal("Gia", factory.GetBuildParam(role));
            // Progress must be reported at least once, and the role must carry a Character with
            // its one body part.
            Assert.NotEmpty(progress);
            Assert.Single(role.GetComponent<Character>().AvatarRole.ModelsInBody);
            Object.Destroy(role);
        }
    }
}

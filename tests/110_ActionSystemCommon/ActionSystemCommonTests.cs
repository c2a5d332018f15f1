/*
 * Tests the common agent components and the FTP map download. Each test gets a new Rig, whose
 * child Eye holds a camera and whose AudioSource starts at volume 1, and a Walker at (1,0,0).
 * Dispose destroys both, restarts the agent system and runs a frame so the destroys complete. The
 * agent tests attach Lua scripts with AgentScriptBinder, run the click function and read back
 * fields the script stored on its Lua instance table. The FTP tests serve a temporary folder
 * through FtpPeer and download a scene from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ActionSystemCommon;
using ActionSystemCommon.Recast;
using ActionSystemShell;
using AgentSystem;
using AgentSystemAction;
using NLua;
using UnityEngine;
using Xunit;

namespace Tests.ActionSystemCommonParts
{
    // The agents' standard components as an agent script calls them: transform, camera, detection, movement and system
    // actions; and the FTP map download with its progress.
    public class ActionSystemCommonTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so these objects are never shared
        /// between tests.
        /// </summary>
        private readonly GameObject rig = new GameObject("Rig");
        private readonly GameObject walker = new GameObject("Walker");
        private readonly GameObject eye = new GameObject("Eye");

        public ActionSystemCommonTests()
        {
            eye.transform.SetParent(rig.transform, false);
            eye.AddComponent<Camera>();
            // Starting at volume 1 means the later 0.25 reading can only come from the volume
            // action.
            rig.AddComponent<AudioSource>().volume = 1f;
            walker.transform.position = new Vector3(1, 0, 0);
        }

        public void Dispose()
        {
            UnityEngine.Object.Destroy(rig);
            UnityEngine.Object.Destroy(walker);
            AgentSystemMaster.singleton.ReStart();
            PlayerLoopHost.RunFrame();
        }

        /// <summary>
        /// Pumps at most 600 frames, then asserts the condition, so a timeout fails the test and
        /// does not hang.
        /// </summary>
        private static void RunFramesUntil(Func<bool> done)
        {
            for (int i = 0; i < 600 && !done(); i++)
            {
                PlayerLoopHost.RunFrame();
            }
            Assert.True(done());
        }

        [Fact]
        public void AnAgentScriptDrivesItsObjectThroughTheComponents()
        {
            // Restarting first clears agents left over from earlier tests before new scripts are
            // bound.
            AgentSystemMaster.singleton.ReStart();
            // Every update the walker's movement input points along +x, which is why its x ends
            // above its starting 1.
            AgentScriptBinder.AddBinder(walker,
                "agent {0} = {}\n" +
                "function {0}:Initialize() self:AddComponent('ActionSystemCommon.AgentComponent_Transform')\n" +
                "  self:AddComponent('ActionSystemCommon.AgentComponent_CharacterMovement') end\n" +
                "function {0}:OnUpdate(dt) self.CharacterMovement.InputVector = Vector3(1, 0, 0) end");
            // On click the rig stores each call's result in a table field. The detections use
            // radii 5 and 0.5, while the move, shake, blur and zero-time volume actions return
            // operations.
            AgentScriptBinder rigScript = AgentScriptBinder.AddBinder(rig,
                "agent {0} = {}\n" +
                "function {0}:Initialize() for _, c in ipairs({'Transform', 'Camera', 'Detection', 'System'}) do\n" +
                "  self:AddComponent('ActionSystemCommon.AgentComponent_' .. c) end end\n" +
                "function {0}:OnClick()\n" +
                "  self.near = self.Detection:GetNearbyAgents(5)\n" +
                "  self.far = self.Detection:GetNearbyAgents(0.5)\n" +
                "  self.move = self.Transform:MoveTo(Vector3(0, 0, 2), 10)\n" +
                "  self.shake = self.Camera:Shake(0.5, 2)\n" +
                "  self.blur = self.Camera:FadeInBlur(2)\n" +
                "  self.volume = self.System:RunAction('ActionSystemCommon.AudioSetVolumeAction', '{\"volume\":0.25,\"time\":0}')\n" +
                "end");
            // Each agent's Lua instance table is looked up by its GameObject, so the values the
            // script stored can be read from C#.
            LuaTable walkerTable = AgentSystem.AgentSystem.singleton.manager.GetAgentByObj(walker).insTable;
            LuaTable rigTable = AgentSystem.AgentSystem.singleton.manager.GetAgentByObj(rig).insTable;

            rigScript.Execute(AgentScriptBinder.CLICK_FUNC);
            // One frame lets the actions take their first step.
            PlayerLoopHost.RunFrame();

            Assert.Equal(walkerTable, ((List<LuaTable>)rigTable["near"])[0]);
            // The rig is at the origin and the walker at (1,0,0), one unit away, so it falls
            // inside radius 5 but outside 0.5.
            Assert.Empty((List<LuaTable>)rigTable["far"]);
            // After one frame the shake has already moved the eye away from its rest position.
            Assert.NotEqual(Vector3.zero, eye.transform.localPosition);
            Assert.Equal(0.25f, rig.GetComponent<AudioSource>().volume);
            // The wait ends only when the move, shake and blur operations have all stopped
            // waiting.
            RunFramesUntil(() => !((ActionOperation)rigTable["move"]).keepWaiting && !((ActionOperation)rigTable["shake"]).keepWaiting
                && !((ActionOperation)rigTable["blur"]).keepWaiting);
            Assert.Equal(new Vector3(0, 0, 2), rig.transform.position);
            // When the shake ends, the eye is back at its rest position.
            Assert.Equal(Vector3.zero, eye.transform.localPosition);
            ScreenBlurAction blur = rig.GetAction<ScreenBlurAction>(false);
            Assert.Equal(500f, blur.radius);
            Assert.Equal(2, blur.filter);
            Assert.True(walker.transform.position.x > 1f);
        }

        [Fact]
        public void AVolumeSetAtOnceEndsItsOperation()
        {
            AgentSystemMaster.singleton.ReStart();
            AgentScriptBinder rigScript = AgentScriptBinder.AddBinder(rig,
                "agent {0} = {}\n" +
                "function {0}:Initialize() self:AddComponent('ActionSystemCommon.AgentComponent_System') end\n" +
                "function {0}:OnClick()\n" +
                "  self.volume = self.System:RunAction('ActionSystemCommon.AudioSetVolumeAction', '{\"volume\":0.25,\"time\":0}')\n" +
                "end");
            LuaTable rigTable = AgentSystem.AgentSystem.singleton.manager.GetAgentByObj(rig).insTable;

            rigScript.Execute(AgentScriptBinder.CLICK_FUNC);
            PlayerLoopHost.RunFrame();

            Assert.Equal(0.25f, rig.GetComponent<AudioSource>().volume);
            // With time 0 the volume is set in one step, and the operation is finished after a
            // single frame.
            Assert.False(((ActionOperation)rigTable["volume"]).keepWaiting);
        }

        [Fact]
        public void TheMapDownloadReportsItsProgress()
        {
            // A GUID keeps each run's server and local folders apart. The server is laid out as
            // map/<user>/<scene>.
            string server = Path.Combine(Path.GetTempPath(), "ftp110_" + Guid.NewGuid().ToString("N"));
            string local = server + "_local";
            Directory.CreateDirectory(Path.Combine(server, "map/user1/Scene1"));
            File.WriteAllBytes(Path.Combine(server, "map/user1/Scene1/scene.3dp"), new byte[20000]);
            File.WriteAllText(Path.Combine(server, "map/user1/Scene1/index.xml"), "<Scene />");
            var progress = new List<string>();
            // logMessageReceivedThreaded can fire on other threads, so access to the list is
            // locked.
            Application.LogCallback log = (text, stack, type) => { lock (progress) progress.Add(text); };
            Application.logMessageReceivedThreaded += log;
            try
            {
                using (var peer = new FtpPeer(server, 0, "secret"))
                {
                    FTPController.SetConfig("127.0.0.1:" + peer.Port, "user1", "secret", 1, 1);
                    var ftp = new FTPController("map");
                    // The server holds no folder for user "nobody", so this download must return
                    // false.
                    Assert.False(ftp.DownloadFile(local, "Scene1", "nobody", 7));
                    Assert.True(new FTPController("map").DownloadFile(local, "Scene1", "user1", 7));
                }
                // The whole 20000-byte file must arrive, not only the first chunk of it.
                Assert.Equal(20000, new FileInfo(Path.Combine(local, "scene.3dp")).Length);
                Assert.Equal("<Scene />", File.ReadAllText(Path.Combine(local, "index.xml")));
                // The download logs its progress as a fraction, ending with 1 and with at least
                // one value below 1 before that.
                Assert.Contains("FTP download Scene1: 1", progress);
                Assert.Contains(progress, p => p.StartsWith("FTP download Scene1: 0."));
            }
            finally
            {
                // The handler is removed so later tests' log messages don't reach this list.
                Application.logMessageReceivedThreaded -= log;
                Directory.Delete(server, true);
                // The local folder may not exist if the download failed before creating it.
                if (Directory.Exists(local))
                    Directory.Delete(local, true);
            }
        }

        [Fact]
        public void OneControllerDownloadsTwoScenesInTurn()
        {
            string server = Path.Combine(Path.GetTempPath(), "ftp110_" + Guid.NewGuid().ToString("N"));
            string local = server + "_local";
            Directory.CreateDirectory(Path.Combine(server, "map/user1/Scene1"));
            Directory.CreateDirectory(Path.Combine(server, "map/user1/Scene2"));
            File.WriteAllText(Path.Combine(server, "map/user1/Scene1/index.xml"), "<Scene1 />");
            File.WriteAllText(Path.Combine(server, "map/user1/Scene2/index.xml"), "<Scene2 />");
            try
            {
                using (var peer = new FtpPeer(server, 0, "secret"))
                {
                    FTPController.SetConfig("127.0.0.1:" + peer.Port, "user1", "secret", 1, 1);
                    var ftp = new FTPController("map");
                    Assert.True(ftp.DownloadFile(Path.Combine(local, "1"), "Scene1", "user1", 7));
                    // Reusing one controller for a second scene must fetch that scene into its own
                    // folder; the check reads Scene2's content to confirm it.
                    Assert.True(ftp.DownloadFile(Path.Combine(local, "2"), "Scene2", "user1", 7));
                }
                Assert.Equal("<Scene2 />", File.ReadAllText(Path.Combine(local, "2", "index.xml")));
            }
            finally
            {
                Directory.Delete(server, true);
                if (Directory.Exists(local))
                    Directory.Delete(local, true);
            }
        }
    }
}

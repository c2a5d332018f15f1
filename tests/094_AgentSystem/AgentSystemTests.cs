/*
 * Starts the agent system singleton from Lua and XML files written to a fresh temp folder, then
 * checks what it loaded and runs. The first test loads a game script, a good and a broken agent
 * script, a class config and a library module found through the given path list. It then makes a
 * Door agent, binds it to a GameObject, calls its hooks, steps the update twice, and checks its
 * Lua table and transform. The second test checks that a config with an XML comment and a
 * fractional netUpdate still loads. Dispose restarts the shared system between tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ActionSystemCommon;
using AgentSystem;
using UnityEngine;
using Xunit;

namespace Tests.Agents
{
    // The agent runtime as its host (066's LuaAgentSystem) starts it: a start script, agent scripts with their XML
    // class configs, a Lua library folder and the component DLLs; agents made, bound to objects and driven each frame.
    public class AgentSystemTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test writes into its own folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "agents094_" + Guid.NewGuid().ToString("N"));
        private readonly GameObject doorObj = new GameObject("FrontDoorObj");

        public void Dispose()
        {
            // Restarts the shared system so the next test's Init starts clean. Unity's Destroy
            // takes effect at the end of a frame, so one frame runs before the folder is deleted.
            global::ActionSystemShell.AgentSystemMaster.singleton.ReStart();
            UnityEngine.Object.Destroy(doorObj);
            PlayerLoopHost.RunFrame();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Writes under dir, creating any subfolder such as LuaAgents, and returns the full path
        /// for Init.
        /// </summary>
        private string Write(string name, string text)
        {
            string path = Path.Combine(dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void AgentScriptsLoadAndTheirAgentsRunOnTheirObjects()
        {
            // The game agent reads FrontDoor's opened count through GetAgent, which lets the last
            // assert see the Door's click from the game side.
            string game = Write("Game.lua",
                "agent Game = {}\nfunction Game:Initialize() self.started = true end\n" +
                "function Game:DoorOpened() return GetAgent('FrontDoor').opened end");
            // Door loads util through require and declares a replicated angle with its OnRep
            // handler. Its hooks count clicks and frames, and OnClick moves the transform up by
            // the click count.
            string door = Write("LuaAgents/Door.lua",
                "local util = require('util')\n" +
                "agent Door = { opened = 0 }\n" +
                "replicate Door.angle = 0\n" +
                "function Door:OnRep_angle() end\n" +
                "function Door:Initialize() self.size = util.double(21) end\n" +
                "function Door:OnStartPlay() self.playing = true end\n" +
                "function Door:OnClick() self.opened = self.opened + 1 self.Transform:ChangePos(Vector3(0, self.opened, 0)) end\n" +
                "function Door:OnUpdate(dt) self.frames = (self.frames or 0) + 1 end");
            // An unterminated table. This script fails to load and its class is not registered,
            // while the other scripts still load.
            string broken = Write("LuaAgents/Broken.lua", "agent Broken = {");
            // The config for Door: netUpdate 100 and one transform component, named by its full
            // type name.
            Write("LuaAgents/Door.xml",
                "<AgentCofig><Agent agentClassname=\"Door\" netUpdate=\"100\">" +
                "<Component name=\"ActionSystemCommon.AgentComponent_Transform\" /></Agent></AgentCofig>");
            Write("LuaCodes/util.lua", "return { double = function(x) return 2 * x end }");

            var system = global::AgentSystem.AgentSystem.singleton;
            // The assembly list lets the config's component name resolve, and the path list is
            // where require finds util.
            system.Init(game, new[] { door, broken }, new List<Assembly> { typeof(AgentComponent_Transform).Assembly }, false,
                new List<string> { dir + "/LuaCodes/" });

            // The class from its `agent` declaration, with its XML config and its replicated member.
            AgentClass doorClass = system.manager.GetAgentClassInfo("Door");
            Assert.Equal(100f, doorClass.NetUpdate);
            Assert.Equal(typeof(AgentComponent_Transform), doorClass.compLists[0].comptype);
            Assert.Contains(doorClass.LuaRepProps, p => p.propName == "angle" && p.notifyFunc == "OnRep_angle");
            // Only members declared with replicate are listed; opened is a plain field.
            Assert.DoesNotContain(doorClass.LuaRepProps, p => p.propName == "opened");
            Assert.Null(system.manager.GetAgentClassInfo("Broken"));
            Assert.Equal(true, system.game.gameAgent.insTable["started"]);

            // FrontDoor is the name GetAgent in Game.lua looks up.
            Agent agent = system.manager.InstanceOneAgent("Door", 0, "FrontDoor");
            agent.agentObj = doorObj;
            Assert.Same(agent, system.manager.GetAgentByObj(doorObj));
            // util.double(21) ran in Initialize and gave 42. Convert.ToInt64 reads whatever
            // numeric type Lua hands back.
            Assert.Equal(42L, Convert.ToInt64(agent.insTable["size"]));

            agent.CallLuaFunc("OnStartPlay", new List<object>());
            agent.CallLuaFunc("OnClick", new List<object>());
            system.OnUpdate(0.02);
            system.OnUpdate(0.02);
            Assert.Equal(true, agent.insTable["playing"]);
            // One click moves the object to (0, 1, 0) through the transform component.
            Assert.Equal(new Vector3(0, 1, 0), doorObj.transform.position);
            // Two OnUpdate calls give two frames; OnStartPlay and OnClick do not count toward it.
            Assert.Equal(2L, Convert.ToInt64(agent.insTable["frames"]));
            Assert.Equal(1L, Convert.ToInt64(system.game.gameAgent.CallLuaFunc("DoorOpened", new List<object>())[0]));

            // Destroying the agent removes its binding to the object.
            agent.OnDestroy();
            Assert.Null(system.manager.GetAgentByObj(doorObj));
        }

        [Fact]
        public void AClassConfigWithACommentAndAFractionalNetUpdateLoads()
        {
            string game = Write("Game.lua", "agent Game = {}");
            string door = Write("LuaAgents/Door.lua", "agent Door = { opened = 0 }");
            Write("LuaAgents/Door.xml",
                "<AgentCofig><!-- the door --><Agent agentClassname=\"Door\" netUpdate=\"0.5\">" +
                "<Component name=\"ActionSystemCommon.AgentComponent_Transform\" /></Agent></AgentCofig>");

            var system = global::AgentSystem.AgentSystem.singleton;
            system.Init(game, new[] { door }, new List<Assembly> { typeof(AgentComponent_Transform).Assembly }, false,
                new List<string> { dir + "/LuaCodes/" });

            AgentClass doorClass = system.manager.GetAgentClassInfo("Door");
            // netUpdate 0.5 is kept as a fraction, not cut to a whole number.
            Assert.Equal(0.5f, doorClass.NetUpdate);
            Assert.Equal(typeof(AgentComponent_Transform), doorClass.compLists[0].comptype);
        }
    }
}

/*
 * Tests the host of the agent system. Each test restarts AgentSystemMaster in its constructor and
 * again in Dispose, so no agent carries over. Scripts are bound to the door object through
 * AgentScriptBinder, and the manager's agent for that object is then inspected. The preload list
 * is checked against the XML file it keeps in persistentDataPath.
 */
using System;
using System.IO;
using System.Xml;
using ActionSystemShell;
using AgentSystem;
using UnityEngine;
using Xunit;

namespace Tests.ActionSystemShell
{
    // The agent system's host as the scene manager uses it: AgentSystemMaster started from
    // StreamingAssets/Lua_Scripts/GModeConfig.xml, agent scripts bound to objects by AgentScriptBinder, the preload list.
    public class ActionSystemShellTests : IDisposable
    {
        /// <summary>
        /// xUnit makes one instance per test, so every test gets a new door.
        /// </summary>
        private readonly GameObject door = new GameObject("Door");

        public ActionSystemShellTests()
        {
            AgentSystemMaster.singleton.ReStart();
        }

        public void Dispose()
        {
            // Unity's Destroy is deferred, so the frame run afterwards lets it finish.
            UnityEngine.Object.Destroy(door);
            AgentSystemMaster.singleton.ReStart();
            PlayerLoopHost.RunFrame();
        }

        [Fact]
        public void AnObjectWithoutAScriptGetsTheTemplatesAgentClass()
        {
            // With 0, the binder takes the template: the agent class is named by agentName, and
            // the script starts from the template text with its {0} placeholder.
            AgentScriptBinder binder = AgentScriptBinder.AddBinder(door, 0);

            Agent agent = AgentSystem.AgentSystem.singleton.manager.GetAgentByObj(door);
            Assert.Equal(binder.agentName, agent.className);
            Assert.StartsWith("agent {0} = {}", binder.GetLuaContent());
            Assert.Contains("OnClick", agent.GetAllFuncs());
            Assert.Contains("OnStartPlay", agent.GetAllFuncs());
        }

        [Fact]
        public void AnObjectsScriptRunsItsEventsAndEachFrame()
        {
            // {0} stands for the agent's name. Text after SPECIALCODE is kept apart as metadata,
            // here "meta".
            AgentScriptBinder binder = AgentScriptBinder.AddBinder(door,
                "agent {0} = { clicks = 0 }\n" +
                "function {0}:OnStartPlay() self.started = true end\n" +
                "function {0}:OnClick(times) self.clicks = self.clicks + times end\n" +
                "function {0}:OnUpdate(dt) self.frames = (self.frames or 0) + 1 end" +
                AgentScriptBinder.SPECIALCODE + "meta");

            binder.Execute(AgentScriptBinder.START_FUNC);
            // OnClick adds its argument, so clicks goes from 0 to 2.
            binder.Execute(AgentScriptBinder.CLICK_FUNC, 2);
            PlayerLoopHost.RunFrame();
            // Each frame calls OnUpdate once, so two frames give frames = 2.
            PlayerLoopHost.RunFrame();

            NLua.LuaTable table = AgentSystem.AgentSystem.singleton.manager.GetAgentByObj(door).insTable;
            Assert.Equal(true, table["started"]);
            // Lua numbers may come back as long or double, so both values are converted before
            // comparing.
            Assert.Equal(2L, Convert.ToInt64(table["clicks"]));
            Assert.Equal(2L, Convert.ToInt64(table["frames"]));
            Assert.Equal("meta", binder.luaMetaData);
            Assert.EndsWith(AgentScriptBinder.SPECIALCODE + "meta", binder.luaScript);

            // A script with an error keeps the working one; removing the binder removes the agent.
            binder.luaScript = "agent {0} = {";
            // The broken script is not taken, so the earlier agent's functions are still there.
            Assert.Contains("OnClick", AgentSystem.AgentSystem.singleton.manager.GetAgentByObj(door).GetAllFuncs());
            binder.DestroyBinder();
            Assert.Null(AgentSystem.AgentSystem.singleton.manager.GetAgentByObj(door));
        }

        [Fact]
        public void ThePreloadListKeepsItsIdsInItsFile()
        {
            string file = Path.Combine(Application.persistentDataPath, AgentSystemPreLoad.ConfigName);
            AgentSystemPreLoad preload = AgentSystemPreLoad.singleton;
            // The list lives in a file and persists between runs, so any leftover entry is removed
            // first.
            preload.DelConfig("scene-1");

            // Surrounding spaces are trimmed. The first add returns true, and a duplicate returns
            // false.
            Assert.True(preload.AddConfig(" scene-1 "));
            Assert.False(preload.AddConfig("scene-1"));
            Assert.True(preload.GetAll().ContainsKey("scene-1"));
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            // Each id is stored as an item element with a guid attribute under Resource.
            Assert.NotNull(doc.SelectSingleNode("/Resource/item[@guid='scene-1']"));

            Assert.True(preload.DelConfig("scene-1"));
            // A second delete of the same id returns false.
            Assert.False(preload.DelConfig("scene-1"));
            doc.Load(file);
            Assert.Null(doc.SelectSingleNode("/Resource/item[@guid='scene-1']"));
        }
    }
}

/*
 * Saves SceneMgr scenes as a package file and loads them back, then checks the node tree,
 * positions, scene info and bound scripts that return. Saving and loading finish later through
 * callbacks, so each test pumps frames with RunFramesUntil until its callback has set a value.
 * Every test gets a new temporary file path, because xUnit builds a new instance of the class per
 * test. Dispose clears the shared SceneManager.Instance, runs a frame and deletes that file. Two
 * tests cover failure: saving with no scenes and loading a file that was never written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ActionSystemShell;
using SceneMgr;
using UnityEngine;
using Xunit;

namespace Tests.SceneMgrParts
{
    // The scene manager (SceneMgr.SceneManager.Instance, whose start also starts the agent system) with ResFactory set up as
    // the program's start does: scenes of nodes saved as a package (XML scenes zipped) and loaded back, scripts and all.
    public class SceneMgrTests : IClassFixture<Tests.Resources.ResFactoryFixture>, IDisposable
    {
        /// <summary>
        /// "N" formats the GUID as 32 hex digits without hyphens.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), "scene022_" + Guid.NewGuid().ToString("N") + ".3dpp");

        public void Dispose()
        {
            SceneManager.Instance.Clear();
            PlayerLoopHost.RunFrame();
            // File.Delete does not throw when the file is absent, as after the failure tests that
            // never write it.
            File.Delete(file);
        }

        private static void RunFramesUntil(Func<bool> done)
        {
            Tests.Resources.ResourceServerFixture.RunFramesUntil(done);
            // If the fixture stops pumping before the condition holds, the test fails here rather
            // than later on a null callback result.
            Assert.True(done());
        }

        [Fact]
        public void AScenePackageIsSavedAndLoadedBackWithItsTreeAndScripts()
        {
            // The singleton keeps scenes from earlier tests; clearing first lets Assert.Single
            // below see only the loaded scene, which also shows loading leaves no copy of the
            // scene made here.
            SceneManager.Instance.Clear();
            SceneMgr.Scene scene = SceneManager.Instance.CreateScene(true);
            scene.SetInfo("PageNum", "3");
            SceneNodeDescriptor door = scene.CreateSceneNode("", SceneNodeType.Empty);
            SceneNodeDescriptor handle = scene.CreateSceneNode("", SceneNodeType.Empty);
            door.RealObject.name = "Door";
            handle.RealObject.name = "Handle";
            door.RealObject.transform.position = new Vector3(1, 2, 3);
            // Makes the handle a child of the door; the door must come back with exactly that one
            // child.
            scene.SetHierarchy(door.RealObject, handle.RealObject);
            // Nodes are found by GUID after loading, so the GUIDs are kept before saving.
            string doorGuid = door.Guid, handleGuid = handle.Guid;
            // OnClick sets clicked on the agent, which the check after loading reads from the
            // agent's instance table.
            AgentScriptBinder.AddBinder(door.RealObject, "agent {0} = {}\nfunction {0}:OnClick() self.clicked = true end");

            bool? saved = null;
            SceneManager.Instance.SavePackageToLocalFile(file, ok => saved = ok);
            RunFramesUntil(() => saved != null);
            Assert.True(saved);

            List<SceneMgr.Scene> loaded = null;
            SceneManager.Instance.LoadPackageFromLocalFile(file, (ok, scenes) => loaded = scenes);
            RunFramesUntil(() => loaded != null);

            SceneMgr.Scene back = Assert.Single(SceneManager.Instance.Scenes);
            Assert.Equal("3", back.Root.GetInfo("PageNum"));
            SceneNodeDescriptor doorBack = back.Root.GetSceneNode(doorGuid);
            Assert.Equal("Door", doorBack.RealObject.name);
            Assert.Equal(new Vector3(1, 2, 3), doorBack.RealObject.transform.position);
            Assert.Equal(handleGuid, Assert.Single(doorBack.Children).Guid);
            Assert.Equal("Handle", doorBack.Children[0].RealObject.name);

            // The script came back on the door, bound to a running agent (the agent system started with the scene manager).
            doorBack.RealObject.GetComponent<AgentScriptBinder>().Execute(AgentScriptBinder.CLICK_FUNC);
            Assert.Equal(true, AgentSystem.AgentSystem.singleton.manager.GetAgentByObj(doorBack.RealObject).insTable["clicked"]);
            // The door's node GUID also finds its object through the agent system's tag lookup.
            Assert.Equal(doorBack.RealObject, AgentSystem.AgentSystem.singleton.cb_GetGameobjectByTag(doorGuid));
        }

        [Fact]
        public void APackageSavedAndLoadedWhereTheDecimalSeparatorIsACommaKeepsItsPositions()
        {
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            // German formatting uses a comma as the decimal separator, so 1.5 and 2.25 only come
            // back unchanged if saving and loading agree on the number format.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                SceneManager.Instance.Clear();
                SceneMgr.Scene scene = SceneManager.Instance.CreateScene(true);
                SceneNodeDescriptor door = scene.CreateSceneNode("", SceneNodeType.Empty);
                door.RealObject.transform.position = new Vector3(1.5f, 2.25f, 3f);
                string doorGuid = door.Guid;

                bool? saved = null;
                SceneManager.Instance.SavePackageToLocalFile(file, ok => saved = ok);
                RunFramesUntil(() => saved != null);
                Assert.True(saved);

                List<SceneMgr.Scene> loaded = null;
                SceneManager.Instance.LoadPackageFromLocalFile(file, (ok, scenes) => loaded = scenes);
                RunFramesUntil(() => loaded != null);

                SceneMgr.Scene back = Assert.Single(SceneManager.Instance.Scenes);
                Assert.Equal(new Vector3(1.5f, 2.25f, 3f), back.Root.GetSceneNode(doorGuid).RealObject.transform.position);
            }
            finally
            {
                // Restores the culture even when an assert fails, so later tests on this thread
                // format numbers as before.
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ANodeCreatedThroughTheSceneFacadeIsFoundByTheGuidItReturns()
        {
            SceneManager.Instance.Clear();
            SceneManager.Instance.CreateScene(true);
#pragma warning disable 618
            // Goes through the global Scene.SceneManager facade, a separate class from
            // SceneMgr.SceneManager, giving the node type as the string "EMPTY".
            string guid = global::Scene.SceneManager.Instance.CreateSceneNode("", "EMPTY", null);

            Assert.Equal(guid, global::Scene.SceneManager.Instance.GetSceneNodeDescriptor(guid).Guid);
#pragma warning restore 618
        }

        [Fact]
        public void SavingAPackageWithNoScenesReportsFailure()
        {
            SceneManager.Instance.Clear();
            bool? saved = null;
            SceneManager.Instance.SavePackageToLocalFile(file, ok => saved = ok);
            RunFramesUntil(() => saved != null);
            // The callback still fires, with false, when there is nothing to save.
            Assert.False(saved);
        }

        [Fact]
        public void AMissingPackageLoadsNothing()
        {
            // The file path is new for this test and nothing writes it, so the load has no package
            // to read.
            bool? success = null;
            SceneManager.Instance.LoadPackageFromLocalFile(file, (ok, scenes) => success = ok);
            RunFramesUntil(() => success != null);
            Assert.False(success);
        }
    }
}

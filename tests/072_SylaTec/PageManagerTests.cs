using System;
using System.Collections.Generic;
using System.IO;
using GalroRo;
using Newtonsoft.Json.Linq;
using PriviZo.PPTFile;
using SylaTec;
using Tests.Resources;
using UnityEngine;
using Xunit;

namespace Tests.SylaTec
{
    // The editor's page and scene managers as 071 AppManager starts and calls them.
    public class PageManagerTests : IClassFixture<ResFactoryFixture>
    {
        private readonly ResFactoryFixture fixture;

        public PageManagerTests(ResFactoryFixture fixture)
        {
            this.fixture = fixture;
        }

        // A scene folder (its SceneInfo.json) whose scene file, a .3dp with one floor, is on the resource server; the scene
        // controller started on it (AppManager.Init_PPTSceneModule) and the scene loaded; its id and success.
        public static string LoadScene(ResFactoryFixture fixture, string dir)
        {
            string guid = fixture.Platform.PublishSceneFile();
            Directory.CreateDirectory(Path.Combine(dir, "Scenes", "hall"));
            File.WriteAllText(Path.Combine(dir, "Scenes", "hall", "SceneInfo.json"), new JObject { ["Id"] = "hall", ["Guid"] = guid, ["Name"] = "Hall" }.ToString());
            string done = null;
            Action<string, bool> completed = (id, ok) => done = id + " " + ok;
            PPTSceneController.Instance.OnSceneLoadCompleted += completed;
            PPTSceneController.Instance.Initialize(Path.Combine(dir, "Config"), Path.Combine(dir, "Scenes"), null);
            PPTSceneController.Instance.LoadSceneByDataId("hall");
            ResourceServerFixture.RunFramesUntil(() => done != null);
            PPTSceneController.Instance.OnSceneLoadCompleted -= completed;
            return done;
        }

        // The scene controller (AppManager.Init_PPTSceneModule) loads the chosen scene, puts it on the scene layer (12) and
        // keeps it as the default.
        [Fact]
        public void TheChosenSceneIsLoadedAndKeptAsTheDefault()
        {
            string dir = Path.Combine(Path.GetTempPath(), "scenes072_" + Guid.NewGuid().ToString("N"));
            var camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            try
            {
                Assert.Equal("hall True", LoadScene(fixture, dir));
                GameObject scene = PPTSceneController.Instance.GetDefaultSceneGObj();
                Assert.Equal("Floor", scene.transform.GetChild(0).name);
                Assert.Equal(12, scene.transform.GetChild(0).gameObject.layer);
                Assert.Equal("hall", (string)JObject.Parse(File.ReadAllText(Path.Combine(dir, "Config", "PPTSceneConfig.json")))["DefaultScene"]["Folder"]);
            }
            finally
            {
                PPTSceneController.Instance.Release();
                UnityEngine.Object.DestroyImmediate(camera);
            }
        }

        // A scene that fails to load (its file not on the server) falls back to the shown scene, and so does a second try:
        // the shown scene stays loaded and the default.
        [Fact]
        public void AFailedSceneLoadTwiceKeepsTheShownScene()
        {
            string dir = Path.Combine(Path.GetTempPath(), "scenes072_" + Guid.NewGuid().ToString("N"));
            var camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            Directory.CreateDirectory(Path.Combine(dir, "Scenes", "lost"));
            File.WriteAllText(Path.Combine(dir, "Scenes", "lost", "SceneInfo.json"), new JObject { ["Id"] = "lost", ["Guid"] = Guid.NewGuid().ToString("N"), ["Name"] = "Lost" }.ToString());
            try
            {
                Assert.Equal("hall True", LoadScene(fixture, dir));
                var done = new List<string>();
                Action<string, bool> completed = (id, ok) => done.Add(id + " " + ok);
                PPTSceneController.Instance.OnSceneLoadCompleted += completed;
                try
                {
                    PPTSceneController.Instance.LoadSceneByDataId("lost");
                    ResourceServerFixture.RunFramesUntil(() => done.Count > 0);
                    PPTSceneController.Instance.LoadSceneByDataId("lost");
                    ResourceServerFixture.RunFramesUntil(() => done.Count > 1);
                }
                finally
                {
                    PPTSceneController.Instance.OnSceneLoadCompleted -= completed;
                }
                PlayerLoopHost.RunFrame();

                Assert.Equal("hall", PPTSceneController.Instance.GetDefaultSceneDataId());
                GameObject scene = PPTSceneController.Instance.GetDefaultSceneGObj();
                Assert.True(scene != null);
                Assert.True(scene.activeInHierarchy);
                Assert.Equal("Floor", scene.transform.GetChild(0).name);
            }
            finally
            {
                PPTSceneController.Instance.Release();
                UnityEngine.Object.DestroyImmediate(camera);
            }
        }

        // A scene loaded while the scene has no main camera is still reported loaded and kept as the default.
        [Fact]
        public void ASceneLoadedWithNoMainCameraIsReportedAndKeptAsTheDefault()
        {
            string dir = Path.Combine(Path.GetTempPath(), "scenes072_" + Guid.NewGuid().ToString("N"));
            try
            {
                Assert.Null(CameraManager.MainCamera);
                Assert.Equal("hall True", LoadScene(fixture, dir));
                Assert.Equal("hall", (string)JObject.Parse(File.ReadAllText(Path.Combine(dir, "Config", "PPTSceneConfig.json")))["DefaultScene"]["Folder"]);
            }
            finally
            {
                PPTSceneController.Instance.Release();
            }
        }

        // The editor's two states (071's EditState and PlayState hooks) started once.
        public static void StartStates()
        {
            PPTStateManager.Instance.Initialize(new Dictionary<FSMStateEnum, FSMState> { [FSMStateEnum.Edit] = null, [FSMStateEnum.Play] = null });
        }

        // The edit/play states (AppManager.Init_PPTMode) and "play from the start": the show begins on the first shown page
        // and steps over hidden ones both ways.
        [Fact]
        public void PlayFromTheStartBeginsOnTheFirstShownPageAndStepsOverHiddenOnes()
        {
            global::AssemblyManager.AssemblyMgr.Instance.AddAssembly(typeof(FileManager).Assembly);
            Autofac.DependencyInjection.Init();
            StartStates();
            FileManager.Instance.Initialize("");
            FileInstance deck = null;
            FileManager.Instance.OnFileCreateCompeleted += (s, e) => deck = e.File;
            FileManager.Instance.Create(true);
            var states = new List<string>();
            EventHandler<StateTransitionEventArgs> changed = (s, e) => states.Add(e.PreState + ">" + e.CurState);
            bool? fromFirst = null;
            EventHandler<PlaySwitch.PlayStateSwitchEventArgs> switched = (s, e) => fromFirst = e.IsFromFirstPage;
            PPTStateManager.Instance.OnStateTransitionChanged += changed;
            PlaySwitch.Instance.OnSwithToPlayState += switched;
            try
            {
                PPTStateManager.Instance.Transite(FSMStateEnum.Edit);
                for (int i = 0; i < 3; i++)
                    FileManager.Instance.CreateBlankPage(deck);
                deck.GetPage(0).IsShow = false;
                deck.GetPage(2).IsShow = false;

                PlaySwitch.Instance.PlayFromStartPage();

                Assert.Equal(1, deck.CurrentPageIndex);
                Assert.Equal(FSMStateEnum.Play, PPTStateManager.Instance.CurState);
                Assert.Equal("Edit>Play", states[states.Count - 1]);
                Assert.True(fromFirst);
                Assert.Equal(3, PlaySwitch.Instance.GetNextShowPage(1, deck));
                Assert.Equal(3, PlaySwitch.Instance.GetNextShowPage(3, deck));
                Assert.Equal(1, PlaySwitch.Instance.GetPrevShowPage(3, deck));
            }
            finally
            {
                // As the editor does on closing: back to None, so a later start's Transite(Edit) enters the edit state.
                PPTStateManager.Instance.Transite(FSMStateEnum.None);
                PPTStateManager.Instance.OnStateTransitionChanged -= changed;
                PlaySwitch.Instance.OnSwithToPlayState -= switched;
                FileManager.Instance.CloseFile(deck);
                PlayerLoopHost.RunFrame();
            }
        }

        // The page zoom (PageScaleController, as the editor's zoom buttons call it): the main camera moves 10 units along
        // its view per 1.0 of scale, the steps are held to 0.5..1.5, and a scale out of that range is ignored.
        [Fact]
        public void ZoomingMovesTheCameraAlongItsViewWithinTheLimits()
        {
            var camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            Transform view = CameraManager.MainCamera.transform;
            int raised = 0;
            EventHandler<EventArgs> changed = (s, e) => raised++;
            PageScaleController zoom = PageScaleController.Instance;
            zoom.OnPageScaleChanged += changed;
            try
            {
                zoom.SetPageScale(1f);
                view.position = Vector3.zero;
                view.eulerAngles = new Vector3(0, 90, 0);

                zoom.SetPageScale(1.2f);
                Assert.Equal(2f, view.position.x, 3);
                zoom.AddPageScale(0.5f);
                Assert.Equal(1.5f, zoom.CurrentPageScale);
                Assert.Equal(5f, view.position.x, 3);
                zoom.DecPageScale(5f);
                Assert.Equal(-5f, view.position.x, 3);
                zoom.SetPageScale(2f);
                Assert.Equal(0.5f, zoom.CurrentPageScale);
                Assert.Equal(3, raised);
            }
            finally
            {
                zoom.SetPageScale(1f);
                zoom.OnPageScaleChanged -= changed;
                UnityEngine.Object.DestroyImmediate(camera);
            }
        }
    }
}

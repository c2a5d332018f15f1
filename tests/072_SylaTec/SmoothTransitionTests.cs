using System;
using System.IO;
using GalroRo;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.TransitionEffect;
using SylaTec;
using Tests.Resources;
using UnityEngine;
using Xunit;

namespace Tests.SylaTec
{
    // The smooth transition (effect 1001) as the editor plays it (TransitionPlayControl.Init, then StartEffect from one page
    // to the next once the scene has loaded): the effect cameras stand on the two pages' track cameras, and the item both
    // pages share (same rawid) is carried from where the old camera saw it to its own pose on the new page over the frames.
    public class SmoothTransitionTests : IClassFixture<ResFactoryFixture>
    {
        private readonly ResFactoryFixture fixture;

        public SmoothTransitionTests(ResFactoryFixture fixture)
        {
            this.fixture = fixture;
        }

        private static BaseInstance Board(PageInstance page, Vector3 position)
        {
            var item = new BaseInstance { Data = new BaseData { LocalPosition = position, LocalScale = Vector3.one }, Root = new GameObject("Board") };
            item.Data.ExtraPropDic["rawid"] = "board";
            item.Root.transform.localPosition = position;
            item.Create(page.Root, null);
            page.AddItem(item);
            return item;
        }

        [Fact]
        public void TheSharedItemIsCarriedFromTheOldViewToItsNewPose()
        {
            string dir = Path.Combine(Path.GetTempPath(), "smooth072_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string V(float x, float y, float z) => "{\"x\":" + x + ",\"y\":" + y + ",\"z\":" + z + "}";
            File.WriteAllText(Path.Combine(dir, "CameraPoint.json"), "{\"CamPointInfos\":[{\"Position\":" + V(0, 0, -10) + ",\"Rotation\":" + V(0, 0, 0) + ",\"FOV\":60},"
                + "{\"Position\":" + V(100, 0, -10) + ",\"Rotation\":" + V(0, 90, 0) + ",\"FOV\":60}]}");
            File.WriteAllText(Path.Combine(dir, "PathPoint.json"), "{\"PathPointInfos\":[{\"Position\":" + V(0, 0, 0) + ",\"Rotation\":" + V(0, 0, 0) + ",\"Scale\":" + V(1, 1, 1) + "},"
                + "{\"Position\":" + V(110, 0, -10) + ",\"Rotation\":" + V(0, 90, 0) + ",\"Scale\":" + V(1, 1, 1) + "}]}");
            global::AssemblyManager.AssemblyMgr.Instance.AddAssembly(typeof(FileManager).Assembly);
            Autofac.DependencyInjection.Init();
            var camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            PageManagerTests.StartStates();
            FileManager.Instance.Initialize("");
            FileInstance deck = null;
            FileManager.Instance.OnFileCreateCompeleted += (s, e) => deck = e.File;
            FileManager.Instance.Create(true);
            FileManager.Instance.CreateBlankPage(deck);
            bool completed = false;
            EventHandler done = (s, e) => completed = true;
            TransitionPlayControl.Instance.OnTransitCompleted += done;
            // Frames of 1/60 s whatever the setup's real time, so the first frame moves the item by as little each run.
            Time.captureFramerate = 60;
            try
            {
                TransitionPlayControl.Instance.Init();
                Assert.Equal("hall True", PageManagerTests.LoadScene(fixture, dir));
                SceneTrackController.Instance.Clear();
                SceneTrackController.Instance.Initialize(dir, (file, index) => 1f);
                PageInstance first = deck.GetPage(0), second = deck.GetPage(1);
                SceneTrackController.Instance.SetPageSceneTrack(first, 0, 0, -1);
                SceneTrackController.Instance.SetPageSceneTrack(second, 1, 1, 0);
                Board(first, new Vector3(2, 0, 0));
                BaseInstance board = Board(second, new Vector3(0, 3, 0));

                TransitionPlayControl.Instance.StartEffect(1001, first, second);
                PlayerLoopHost.RunFrame();

                EffectManager effects = TransitionEffectComponent.Instance.EffectMgr;
                Assert.IsType<CustomSmooth>(effects.EffectCompl);
                Assert.Equal(new Vector3(0, 0, -10), effects.EffectCamCompl00.transform.position);
                Assert.Equal(new Vector3(100, 0, -10), effects.EffectCamCompl01.transform.position);
                // The old camera saw the item 2 right and 10 ahead: the new camera (turned 90 degrees) sees it there too.
                Assert.True(Vector3.Distance(new Vector3(110, 0, -12), board.Root.transform.position) < 0.1f);
                for (int i = 0; i < 600 && !completed; i++)
                    PlayerLoopHost.RunFrame();
                Assert.True(completed);
                Assert.Equal(new Vector3(0, 3, 0), board.Root.transform.localPosition);
            }
            finally
            {
                TransitionPlayControl.Instance.OnTransitCompleted -= done;
                TransitionPlayControl.Instance.Release();
                PPTSceneController.Instance.Release();
                SceneTrackController.Instance.Clear();
                FileManager.Instance.CloseFile(deck);
                UnityEngine.Object.DestroyImmediate(camera);
                PlayerLoopHost.RunFrame();
                Time.captureFramerate = 0;
            }
        }
    }
}

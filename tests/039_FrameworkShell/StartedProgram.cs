using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.FrameworkShell
{
    /// <summary>
    /// The tests that run the started program: one collection, after which the program's scene is
    /// unloaded, its resource cache closed and the project's Assets/ given back, so that the other
    /// tests find none of its objects.
    /// </summary>
    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<StartedProgram>
    {
    }

    /// <summary>
    /// The program, started once for the tests by the Player, on a copy of the project's Assets/
    /// (its dialogs write the configs back there). Input goes through the Player's lines.
    /// </summary>
    public class StartedProgram : IDisposable
    {
        private static string sDataPath;
        private static string sProjectDataPath;

        public static string DataPath
        {
            get
            {
                Start();
                return sDataPath;
            }
        }

        public StartedProgram()
        {
            Start();
        }

        public void Dispose()
        {
            SceneManager.LoadScene("Empty");
            PlayerLoopHost.RunFrame();
            GarreLor.ResFactory.Instance.CloseCache();
            Application.dataPath = sProjectDataPath;
        }

        public static string ConfigPath(string fileName)
        {
            return Path.Combine(DataPath, "StreamingAssets/3DFramework/Config/" + fileName);
        }

        public static void Start()
        {
            if (sDataPath != null)
            {
                return;
            }
            string assets = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(assets, "Assets/Scenes/Main.json")))
            {
                assets = Path.GetDirectoryName(assets);
            }
            sDataPath = Path.Combine(Path.GetTempPath(), "program-" + Guid.NewGuid().ToString("N"), "Assets");
            Copy(Path.Combine(assets, "Assets"), sDataPath);
            sProjectDataPath = Application.dataPath;
            Application.dataPath = sDataPath;
            // The program makes its file manager after its own container (as a new process does); the one an earlier
            // test made listens to the file adapter of that test's container.
            typeof(GalroRo.FileManager).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            // So are the painter and its surface painting: the ones an earlier test made stay on that test's canvas, its
            // boards and the state manager's events, and are started already (the program's start would not hook its input).
            System.Reflection.FieldInfo painter = typeof(global::SylaTec.PainterManager).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            if (painter.GetValue(null) != null)
            {
                global::SylaTec.PPTStateManager.Instance.OnBeforeStateTransition -= (EventHandler<global::SylaTec.StateBeforeTransitionEventArgs>)Delegate.CreateDelegate(
                    typeof(EventHandler<global::SylaTec.StateBeforeTransitionEventArgs>), painter.GetValue(null), "Instance_OnBeforeStateTransition");
                painter.SetValue(null, null);
            }
            typeof(global::VLPaint.PelmeNo.IVLSingleton<global::CYBEVIO.VREditor.Paint.VLSurfacePaintMgr>).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            Player.Player.Start();
            // The periodic backup (every 20 minutes of the run by default) is left to the backup tests, which turn it on
            // as the backup settings do: a round that starts in another test backs up and closes under that test's steps.
            global::Autofac.DependencyInjection.Container.Resolve<global::EltaTix.BackupSystem>().AutoBackupConfig.isSysEnable = false;
        }

        public static void Input(params string[] lines)
        {
            Start();
            foreach (string line in lines)
            {
                Assert.True(Player.Player.Execute(line));
            }
        }

        /// <summary>Frames (one each 50 ms, a minute at most) until done; then asserts it.</summary>
        public static void Until(Func<bool> done)
        {
            for (int i = 0; i < 1200 && !done(); i++)
            {
                System.Threading.Thread.Sleep(50);
                Input("frames 1");
            }
            Assert.True(done());
        }

        /// <summary>Frames, five at a time, until done or the seconds are past; then asserts it.</summary>
        public static void Until(Func<bool> done, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end)
            {
                Input("frames 5");
            }
            Assert.True(done());
        }

        /// <summary>The object's path from its root, as the Player's lines name it.</summary>
        public static string PathOf(Transform transform)
        {
            return transform.parent == null ? transform.name : PathOf(transform.parent) + "/" + transform.name;
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
            foreach (string folder in Directory.GetDirectories(from))
            {
                Copy(folder, Path.Combine(to, Path.GetFileName(folder)));
            }
        }
    }
}

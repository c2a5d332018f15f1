/*
 * Checks model import through ItemModel and native assimp. A quad in the y = 0 plane with one
 * material named Red is written as OBJ with an MTL, and as COLLADA with an animation. The OBJ is
 * imported once with assimp's C API and exported as ASCII FBX, 3DS and 3MF. Each file is then
 * inserted under a page object and checked for its import event, mirrored vertices, triangles and
 * single red material, plus, per format, its node name, missing texture or playing animation. A
 * text file named .dae must fail, with assimp's message in the log. xUnit makes a new instance per
 * test, so each test has its own folder, page and event list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using PriviZo.AssimpTriLib;
using PriviZo.Model;
using UnityEngine;
using Xunit;

namespace Tests.AssimpTriLib
{
    public class AssetLoaderTests : IDisposable
    {
        /// <summary>
        /// One node, Lid, holds the quad with material Red (diffuse 1 0 0 1), bound through the
        /// symbol m, and a translate with sid move. The animation drives Lid/move.Y from 0 to 1
        /// over key times 0 and 2, giving a clip 2 seconds long.
        /// </summary>
        private const string Dae = "<?xml version=\"1.0\"?><COLLADA xmlns=\"http://www.collada.org/2005/11/COLLADASchema\" version=\"1.4.1\">"
            + "<library_effects><effect id=\"fx\"><profile_COMMON><technique sid=\"t\"><lambert><diffuse><color>1 0 0 1</color></diffuse></lambert></technique></profile_COMMON></effect></library_effects>"
            + "<library_materials><material id=\"Red\" name=\"Red\"><instance_effect url=\"#fx\"/></material></library_materials>"
            + "<library_geometries><geometry id=\"quad\"><mesh><source id=\"p\"><float_array id=\"pa\" count=\"12\">0 0 0 2 0 0 2 0 2 0 0 2</float_array>"
            + "<technique_common><accessor source=\"#pa\" count=\"4\" stride=\"3\"><param name=\"X\" type=\"float\"/><param name=\"Y\" type=\"float\"/><param name=\"Z\" type=\"float\"/></accessor></technique_common></source>"
            + "<vertices id=\"v\"><input semantic=\"POSITION\" source=\"#p\"/></vertices>"
            + "<polylist material=\"m\" count=\"1\"><input semantic=\"VERTEX\" source=\"#v\" offset=\"0\"/><vcount>4</vcount><p>0 1 2 3</p></polylist></mesh></geometry></library_geometries>"
            + "<library_animations><animation id=\"lift\"><source id=\"t\"><float_array id=\"ta\" count=\"2\">0 2</float_array><technique_common><accessor source=\"#ta\" count=\"2\"><param type=\"float\"/></accessor></technique_common></source>"
            + "<source id=\"y\"><float_array id=\"ya\" count=\"2\">0 1</float_array><technique_common><accessor source=\"#ya\" count=\"2\"><param type=\"float\"/></accessor></technique_common></source>"
            + "<sampler id=\"s\"><input semantic=\"INPUT\" source=\"#t\"/><input semantic=\"OUTPUT\" source=\"#y\"/></sampler><channel source=\"#s\" target=\"Lid/move.Y\"/></animation></library_animations>"
            + "<library_visual_scenes><visual_scene id=\"scene\"><node id=\"Lid\" name=\"Lid\"><translate sid=\"move\">0 0 0</translate><instance_geometry url=\"#quad\">"
            + "<bind_material><technique_common><instance_material symbol=\"m\" target=\"#Red\"/></technique_common></bind_material></instance_geometry></node></visual_scene></library_visual_scenes>"
            + "<scene><instance_visual_scene url=\"#scene\"/></scene></COLLADA>";

        private readonly string folder = Path.Combine(Path.GetTempPath(), "assimp-" + Guid.NewGuid().ToString("N"));
        private readonly GameObject page = new GameObject("Page");
        private readonly List<ModelEventArgs> events = new List<ModelEventArgs>();
        /// <summary>
        /// Kept in a field so Dispose removes the same delegate the constructor added.
        /// </summary>
        private readonly EventHandler<ModelEventArgs> onImport;

        // The other formats are written by assimp's own exporter, from the OBJ file.
        [DllImport("libassimp.so.5")]
        private static extern IntPtr aiImportFile(string file, uint flags);
        /// <summary>
        /// The test expects 0 from each export call.
        /// </summary>
        [DllImport("libassimp.so.5")]
        private static extern int aiExportScene(IntPtr scene, string formatId, string file, uint flags);
        [DllImport("libassimp.so.5")]
        private static extern void aiReleaseImport(IntPtr scene);

        public AssetLoaderTests()
        {
            Directory.CreateDirectory(folder);
            onImport = (sender, e) => events.Add(e);
            ModelEventManager.Instance.OnModelEventImport += onImport;
            // The bundle of default materials, named at the start as 071's AppManager names it.
            new AssimpComponent().Initialize(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DModel/assimp.ab"));
        }

        /// <summary>
        /// Undoes the constructor's subscription, destroys the BoundsManager singleton object found
        /// by its name, and deletes the folder with every file the test wrote.
        /// </summary>
        public void Dispose()
        {
            ModelEventManager.Instance.OnModelEventImport -= onImport;
            UnityEngine.Object.DestroyImmediate(page);
            UnityEngine.Object.DestroyImmediate(GameObject.Find("(singleton) PriviZo.Model.BoundsManager"));
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Clears the event list first, so the last event after Create belongs to this insert.
        /// </summary>
        private ItemModel Insert(string file)
        {
            events.Clear();
            var item = new ItemModel(new ItemDataModel { AbsolutePath = Path.Combine(folder, file) });
            item.Create(page, null);
            return item;
        }

        [Fact]
        public void ModelsOfEveryFormatAreInsertedWithTheirTreeMeshAndMaterials()
        {
            // The material names missing.png as its diffuse map, and that file is never written.
            File.WriteAllText(Path.Combine(folder, "box.mtl"), "newmtl Red\nKd 1 0 0\nmap_Kd missing.png\n");
            // Four vertices, (0,0,0), (2,0,0), (2,0,2) and (0,0,2), form one four-cornered face
            // using Red.
            File.WriteAllText(Path.Combine(folder, "box.obj"), "mtllib box.mtl\no Lid\nv 0 0 0\nv 2 0 0\nv 2 0 2\nv 0 0 2\nvt 0 0\nvt 1 1\nusemtl Red\nf 1/1 2/2 3/1 4/2\n");
            File.WriteAllText(Path.Combine(folder, "box.dae"), Dae);
            IntPtr scene = aiImportFile(Path.Combine(folder, "box.obj"), 0x8);
            foreach (string format in new[] { "fbxa", "3ds", "3mf" })
            {
                // Substring(0, 3) names the files: fbxa gives box.fbx, while 3ds and 3mf stay as
                // they are.
                Assert.Equal(0, aiExportScene(scene, format, Path.Combine(folder, "box." + format.Substring(0, 3)), 0));
            }
            // The native scene is freed once all three exports are written.
            aiReleaseImport(scene);

            foreach (string file in new[] { "box.obj", "box.dae", "box.fbx", "box.3ds", "box.3mf" })
            {
                ItemModel item = Insert(file);

                Assert.Equal(ImportTypeEnum.Success, events[events.Count - 1].ImportType);
                // Under every format the model is found as a child named box.
                Transform model = item.Root.transform.Find("box");
                MeshFilter lid = model.GetComponentInChildren<MeshFilter>();
                // X mirrored into Unity's left-handed space, the triangles' order turned with it; FBX is imported at 0.01.
                float scale = file.EndsWith("fbx") ? 0.01f : 1f;
                // (2, 0, 0) comes back as (-2, 0, 0), or as (-0.02, 0, 0) from FBX; z is kept.
                Assert.Equal(new[] { Vector3.zero, new Vector3(-2, 0, 0) * scale, new Vector3(-2, 0, 2) * scale, new Vector3(0, 0, 2) * scale }, lid.sharedMesh.vertices);
                // The quad 0 1 2 3 is split into 0 2 1 and 0 3 2, the reverse order of 0 1 2 and 0
                // 2 3.
                Assert.Equal(new[] { 0, 2, 1, 0, 3, 2 }, lid.sharedMesh.triangles);
                Material red = Assert.Single(lid.GetComponent<MeshRenderer>().sharedMaterials);
                Assert.Contains("Red", red.name);
                // Color.red is (1, 0, 0, 1), matching both the MTL's Kd 1 0 0 and the COLLADA
                // diffuse.
                Assert.Equal(Color.red, red.color);
                if (file == "box.obj")
                {
                    Assert.Equal("Lid", lid.name);
                    // The texture the file names is missing: the bundle's stand-in texture takes its place.
                    Assert.Equal("NotFoundTexture", red.mainTexture.name);
                }
                if (file == "box.dae")
                {
                    // The file's animation is played as it is loaded (ItemModel asks for it).
                    Animation animation = model.GetComponent<Animation>();
                    Assert.True(animation.isPlaying);
                    // The clip ends at the last key time, 2.
                    Assert.Equal(2f, animation.clip.length);
                }
            }
        }

        [Fact]
        public void AFileThatIsNotAModelIsReportedAsAFailedLoad()
        {
            // Has the .dae extension but holds text that is not XML.
            File.WriteAllText(Path.Combine(folder, "notes.dae"), "not a model");
            var logs = new List<string>();
            Application.LogCallback onLog = (text, stack, type) => logs.Add(text);
            Application.logMessageReceived += onLog;
            try
            {
                ItemModel item = Insert("notes.dae");

                Assert.Equal(ImportTypeEnum.Fail, events[events.Count - 1].ImportType);
                // A failed load leaves the model's root with no children.
                Assert.Equal(0, item.Root.transform.childCount);
                // The log says why, in assimp's words.
                Assert.Contains(logs, text => text.Contains("notes.dae: Unable to read file, malformed XML"));
            }
            finally
            {
                Application.logMessageReceived -= onLog;
            }
        }
    }
}

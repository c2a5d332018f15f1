using System;
using System.IO;
using PriviZo.AssimpTriLib;
using UnityEngine;
using Xunit;

namespace Tests.AssimpTriLib
{
    public class AssetLoaderTests
    {
        [Fact]
        public void ObjFileIsImportedWithItsMaterialsOverTheDefaultsOfTheBundle()
        {
            // The bundle of default materials, named at the start as 071's AppManager names it.
            new AssimpComponent().Initialize(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DModel/assimp.ab"));
            string folder = Path.Combine(Path.GetTempPath(), "assimp-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "box.mtl"), "newmtl Red\nKd 1 0 0\nmap_Kd missing.png\n");
            File.WriteAllText(Path.Combine(folder, "box.obj"),
                "mtllib box.mtl\no Lid\nv 0 0 0\nv 2 0 0\nv 2 0 2\nv 0 0 2\nvt 0 0\nvt 1 1\nusemtl Red\nf 1/1 2/2 3/1 4/2\nf -4/1 -2/1 -1/2\n");
            AssetLoaderOptions options = AssetLoaderOptions.CreateInstance();
            options.Scale = 0.5f;
            GameObject model = null;
            try
            {
                using (var loader = new AssetLoader())
                {
                    model = loader.LoadFromFileWithTextures(Path.Combine(folder, "box.obj"), options);
                }

                Transform lid = model.transform.Find("Lid");
                Mesh mesh = lid.GetComponent<MeshFilter>().sharedMesh;
                Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(-1, 0, 0), new Vector3(-1, 0, 1), new Vector3(0, 0, 1) }, mesh.vertices);
                // The quad as a fan of two triangles, the order turned for the mirrored X; the last face counts from the end.
                Assert.Equal(new[] { 0, 2, 1, 0, 3, 2, 0, 3, 2 }, mesh.triangles);
                Material red = Assert.Single(lid.GetComponent<MeshRenderer>().sharedMaterials);
                Assert.Equal("Red", red.name);
                Assert.Equal(Color.red, red.color);
                // The texture the file names is missing: the bundle's stand-in texture takes its place.
                Assert.Equal("NotFoundTexture", red.mainTexture.name);
                Assert.Throws<NotSupportedException>(() => new AssetLoader().LoadFromFileWithTextures(Path.Combine(folder, "box.fbx"), options));
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(model);
                Directory.Delete(folder, true);
            }
        }
    }
}

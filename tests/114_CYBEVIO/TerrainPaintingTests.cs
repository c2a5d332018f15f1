using System;
using System.IO;
using CYBEVIO.VLPaint;
using UnityEngine;
using Xunit;

namespace Tests.CYBEVIO
{
    // The terrain painting's saved lines as the painting panel loads and saves them (VLTerrainPaintingMgr.LoadPainting /
    // SavePainting with a path without its .pbs suffix): each line comes back as a "TerrainLine" object on the terrain,
    // with its points, width and colour, and is written out again the same.
    public class TerrainPaintingTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "terrain114_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            VLTerrainPaintingMgr.Instance.ClearLine();
            UnityEngine.Object.Destroy(VLTerrainPaintingMgr.Instance.gameObject);
            PlayerLoopHost.RunFrame();
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        [Fact]
        public void SavedLinesLoadOntoTheTerrainAndSaveBackTheSame()
        {
            TerrainPaintings saved = new TerrainPaintings();
            TerrainLineData line = new TerrainLineData { lineWidth = 0.2f, r = 1, g = 0, b = 0, a = 1 };
            line.points.Add(new TerrainLineData.Point { x = 0, y = 0, z = 0 });
            line.points.Add(new TerrainLineData.Point { x = 2, y = 0, z = 1 });
            line.points.Add(new TerrainLineData.Point { x = 4, y = 0, z = 1 });
            saved.lines.Add(line);
            Directory.CreateDirectory(dir);
            using (FileStream fs = File.Create(Path.Combine(dir, "scene.pbs")))
            {
                VLPaintDataTool.DataToStream(saved).CopyTo(fs);
            }

            VLTerrainPaintingMgr mgr = VLTerrainPaintingMgr.Instance;
            Assert.True(mgr.LoadPainting(Path.Combine(dir, "scene")));
            VLTerrainLine loaded = Assert.Single(mgr.TerrainLines);
            Assert.Equal("TerrainLine", loaded.LineGo.name);
            Assert.Equal(new Vector3(4, 0, 1), loaded.LineGo.GetComponent<LineRenderer>().GetPosition(2));
            Assert.NotNull(loaded.LineGo.GetComponent<MeshCollider>().sharedMesh);

            // A hidden (erased) line is left out of the save.
            Assert.True(mgr.SavePainting(Path.Combine(dir, "copy")));
            loaded.IsHide = true;
            Assert.True(mgr.SavePainting(Path.Combine(dir, "erased")));

            TerrainPaintings copy;
            using (FileStream fs = File.OpenRead(Path.Combine(dir, "copy.pbs")))
            {
                copy = VLPaintDataTool.StreamToData<TerrainPaintings>(fs);
            }
            TerrainLineData again = Assert.Single(copy.lines);
            Assert.Equal(3, again.points.Count);
            Assert.Equal(0.2f, again.lineWidth);
            Assert.Equal(1f, again.r);
            using (FileStream fs = File.OpenRead(Path.Combine(dir, "erased.pbs")))
            {
                Assert.Empty(VLPaintDataTool.StreamToData<TerrainPaintings>(fs).lines);
            }
            Assert.False(mgr.LoadPainting(Path.Combine(dir, "missing")));
        }
    }
}

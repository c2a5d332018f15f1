/*
 * Tests how a dropped file is shown as an item. Initialize points the module at the drag-file
 * bundle. An item made from a temp file's path is then created under a parent, with its stored
 * local position and a shortened name. A second test covers OmitFileName on its own: long names
 * and long extensions are shortened separately.
 */
using System.IO;
using PriviZo.ExtendFileData;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.ExtendFileData
{
    public class ItemExtendFileTests
    {
        [Fact]
        public void DroppedFileIsShownWithItsShortenedNameWherePlaced()
        {
            // This has to run before any item is created.
            ExtendFileDataModule.Initialize(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/DragFile/dragfile.ab"));
            string file = Path.Combine(Path.GetTempPath(), "averyverylongfilename.docx");
            File.WriteAllText(file, "text");
            var parent = new GameObject("Page");
            try
            {
                var item = new ItemExtendFile();
                item.SetFilePath(file);
                item.Data.LocalPosition = new Vector3(1, 2, 3);
                int called = 0;

                item.Create(parent, () => called++);
                GameObject root = item.Root;
                // The second Create reuses the same root, but the callback still runs each time,
                // so the count reaches 2.
                item.Create(parent, () => called++);

                Assert.Equal(2, called);
                Assert.Same(root, item.Root);
                Assert.Same(parent.transform, root.transform.parent);
                Assert.Equal(new Vector3(1, 2, 3), root.transform.localPosition);
                // The name "averyverylongfilename" has 21 characters. It becomes its first 10,
                // "...", its last 3, then ".docx".
                Assert.Equal("averyveryl...ame.docx", root.transform.Find("FileName").GetComponent<Text>().text);
                // The file type's icon from the shell (a blank one here: art is not drawn).
                Assert.Equal(32, root.transform.Find("IconImg").GetComponent<RawImage>().texture.width);
            }
            finally
            {
                Object.DestroyImmediate(parent);
                File.Delete(file);
            }
        }

        [Fact]
        public void LongNamesAndExtensionsAreShortenedApart()
        {
            Assert.Equal("short.txt", ExtendFileDataModule.OmitFileName("short.txt"));
            // "sixteen_chars_ab" has exactly 16 characters and is kept whole.
            Assert.Equal("sixteen_chars_ab.pdf", ExtendFileDataModule.OmitFileName("sixteen_chars_ab.pdf"));
            // With 18 characters the name is cut to its first 10 ("seventeen_"), "..." and its
            // last 3 ("_ab"); the extension is left as it is.
            Assert.Equal("seventeen_..._ab.pdf", ExtendFileDataModule.OmitFileName("seventeen_chars_ab.pdf"));
            // A long extension is cut on its own: "verylongextension" keeps its first 8 characters
            // and gains "...". A short extension such as "tar" stays whole.
            Assert.Equal("report.verylong...", ExtendFileDataModule.OmitFileName("report.verylongextension"));
            Assert.Equal("archive.tar", ExtendFileDataModule.OmitFileName("archive.tar"));
        }
    }
}

/*
 * Checks cutting a picture from the picture's Format tab. xUnit builds a new instance for each
 * test, so the constructor gives every test its own temp folder and new deck, and Dispose closes
 * that deck. InsertPicture inserts a file and returns the page's only item. A PNG goes through a
 * free cut: the first click enters cut mode and selects the cut shape, and the second click
 * confirms the cut, which is then read back from the item's data. For a GIF made with ffmpeg, the
 * same click leaves cut mode off and stores no cut.
 */
using System;
using System.IO;
using System.Linq;
using _3DPPT_IMAGE;
using Autofac;
using EltaTix;
using GalroRo;
using PriviZo.ItemCut;
using Tests.FrameworkShell;
using Xunit;

namespace Tests.EltaTix
{
    /// <summary>A picture cut from the picture's Format tab (ImageMenuBar's cut button), on a new deck of its own.</summary>
    [Collection("Program")]
    public class ElementTestsE : IDisposable
    {
        private const string Main = "Canvas/DlgMain(Clone)/";
        private const string Cut = Main + "EditPanelMask/EditPanel/FormatMenuBar/ImageMenuBar(Clone)/ImageCut/BtnImageCut";

        /// <summary>
        /// A folder name unique to each instance, so files from different tests never share a path.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "cut-" + Guid.NewGuid().ToString("N"));

        public ElementTestsE()
        {
            Directory.CreateDirectory(_folder);
            // Waits 120 frames, adds a new file tab and opens the Start tab, so each test starts
            // on an empty page.
            StartedProgram.Input("frames 120", "click " + Main + "Titlebar/FilesPanel/BtnAddPanel/BtnAddFile", "frames 10",
                "click " + Main + "ToggleMenuPanel/StartToggle", "frames 2");
        }

        /// <summary>The test's deck closed by its tab's close button, "No" to saving it.</summary>
        public void Dispose()
        {
            ElementTestsC.CloseCurrentDeck();
        }

        /// <summary>The picture inserted from the Start tab, then the Format tab its selection shows.</summary>
        private ItemImageComp InsertPicture(string file)
        {
            // "choose" comes before the click so that the insert's file choice receives this file.
            // The Format tab then shows the image bar.
            StartedProgram.Input("choose " + file, "click " + Main + "EditPanelMask/EditPanel/StartMenuBar/LeftContainer/ShortcutInsertMenubar(Clone)/InsertImage/BtnInsertImage",
                "frames 30", "click " + Main + "ToggleMenuPanel/FormatToggle", "frames 3");
            // Assert.Single relies on the new deck's page holding nothing but the inserted
            // picture.
            return Assert.IsType<ItemImageComp>(Assert.Single(FileManager.Instance.CurrentFile.CurrentPage.ListItems));
        }

        [Fact]
        public void APictureIsCutFreelyAndTheCutKeptInItsData()
        {
            string png = Path.Combine(_folder, "picture.png");
            // A blank 200×100 PNG, written before it is inserted.
            using (var bitmap = new System.Drawing.Bitmap(200, 100))
            {
                bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            }
            ItemImageComp image = InsertPicture(png);
            var cutting = DependencyInjection.Container.Resolve<ImageCutEditController>();

            // The button enters the cut (the cut shape under the picture takes the selection), and confirms it pressed again.
            StartedProgram.Input("click " + Cut, "frames 5");
            Assert.True(cutting.IsImageCutMode);
            // The cut shape is named "Shape2D=" followed by the item id. Passing true to the
            // search includes inactive children.
            UnityEngine.Transform shape = image.Root.GetComponentsInChildren<UnityEngine.Transform>(true).Single(t => t.name == "Shape2D=" + image.Data.Id);
            // The selection holds exactly the cut shape.
            Assert.Equal(new[] { shape.gameObject }, global::BasicOperation.SelectionManager.Instance.SelectedGameObjectList);
            StartedProgram.Input("click " + Cut, "frames 5");

            Assert.False(cutting.IsImageCutMode);
            var data = (ItemDataImage)image.itemDataImage;
            // CutImageData is base64 text. Once decoded, it is deserialized with BinaryFormatter
            // into an ItemCutSaveData.
            using (var saved = new MemoryStream(Convert.FromBase64String(data.CutImageData)))
            {
                var cut = (ItemCutSaveData)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(saved);
                Assert.Equal(ImageCutMode.Free, cut.CutMode);
                Assert.Equal(image.Data.Id, cut.ItemId);
                Assert.Equal(data.Width, cut.ImgWidth);
            }
            // The saved cut image keeps the item's width, as the deserialized ImgWidth does.
            Assert.Equal(data.Width, data.SaveAsCutImageData.width);
            // The image cut manager holds exactly one cut instance for this item.
            Assert.NotNull(ImageCutManager.Instance.CutImageInstances.SingleOrDefault(c => c.CutData.ItemId == image.Data.Id));
        }

        [Fact]
        public void AGifIsNotCut()
        {
            string gif = Path.Combine(_folder, "moving.gif");
            // Runs ffmpeg directly to make a one-second test pattern at 200×100 and 5 frames per
            // second. -y overwrites the output and -v error limits logging to errors. WaitForExit
            // ensures the file is complete before it is inserted.
            using (var ffmpeg = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("ffmpeg",
                "-v error -y -f lavfi -i testsrc=size=200x100:rate=5 -t 1 " + gif) { UseShellExecute = false }))
            {
                ffmpeg.WaitForExit();
            }
            ItemImageComp image = InsertPicture(gif);

            StartedProgram.Input("click " + Cut, "frames 5");

            Assert.False(DependencyInjection.Container.Resolve<ImageCutEditController>().IsImageCutMode);
            // No cut data was stored for the GIF.
            Assert.True(string.IsNullOrEmpty(((ItemDataImage)image.itemDataImage).CutImageData));
        }
    }
}

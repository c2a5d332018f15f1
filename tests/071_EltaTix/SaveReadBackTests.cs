using System;
using System.IO;
using System.Linq;
using _3DPPT_IMAGE;
using EltaTix;
using GalroRo;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.PPTFile;
using PriviZo.ShapeComponent;
using Tests.FrameworkShell;
using Xunit;

namespace Tests.EltaTix
{
    /// <summary>
    /// A deck saved as .pptx through LibreOffice keeps the editor's own data of each page (the LO SDK's nd:e3d): opened
    /// again, its items (a cut picture, a text, a rectangle) come back as the editor made them.
    /// </summary>
    [Collection("Program")]
    public class SaveReadBackTests
    {
        private const string Titlebar = "Canvas/DlgMain(Clone)/Titlebar/";

        [Fact]
        public void ADeckWithAPictureSavedClosedAndOpenedAgainHasItsPictureBack()
        {
            string folder = Path.Combine(Path.GetTempPath(), "readback-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string png = Path.Combine(folder, "picture.png");
            using (var bitmap = new System.Drawing.Bitmap(200, 100))
            {
                bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            }
            StartedProgram.Until(() => global::SylaTec.LO.LOParseManager.Instance.IsEnable);
            StartedProgram.Input("frames 120", "click " + Titlebar + "FilesPanel/BtnAddPanel/BtnAddFile", "frames 10",
                "click Canvas/DlgMain(Clone)/ToggleMenuPanel/StartToggle", "frames 2", "choose " + png,
                "click Canvas/DlgMain(Clone)/EditPanelMask/EditPanel/StartMenuBar/LeftContainer/ShortcutInsertMenubar(Clone)/InsertImage/BtnInsertImage", "frames 10");
            FileInstance deck = FileManager.Instance.CurrentFile;
            ItemImageComp inserted = Assert.IsType<ItemImageComp>(Assert.Single(deck.CurrentPage.ListItems));
            // The picture cut (its Format tab's cut button: entered, then confirmed).
            const string Cut = "Canvas/DlgMain(Clone)/EditPanelMask/EditPanel/FormatMenuBar/ImageMenuBar(Clone)/ImageCut/BtnImageCut";
            StartedProgram.Input("click Canvas/DlgMain(Clone)/ToggleMenuPanel/FormatToggle", "frames 3", "click " + Cut, "frames 5", "click " + Cut, "frames 5");
            string cut = ((ItemDataImage)inserted.itemDataImage).CutImageData;
            Assert.NotEmpty(cut);
            // A text and a rectangle drawn by presses on the scene away from the picture.
            const string Insert = "Canvas/DlgMain(Clone)/EditPanelMask/EditPanel/InsertMenuBar/InsertPanel/Top/";
            StartedProgram.Input("click Canvas/DlgMain(Clone)/ToggleMenuPanel/InsertToggle", "click " + Insert + "InsertText/BtnInsertText", "frames 5");
            Press(300f, 300f);
            StartedProgram.Input("frames 10", "key Escape", "frames 5");
            Assert.IsType<ItemText>(deck.CurrentPage.ListItems.Last()).ReplaceText("kept");
            StartedProgram.Input("click Canvas/DlgMain(Clone)/ToggleMenuPanel/InsertToggle", "click " + Insert + "InsertShape/BtnInsertShape", "frames 3",
                "click Canvas/DlgGeometryView(Clone)/Containter/Scroll View/Viewport/Content/PresetPart/rectangle/ItemGroup/2_4", "frames 3");
            Press(1500f, 300f);
            Assert.IsType<ItemShape2D>(deck.CurrentPage.ListItems.Last());

            string path = Path.Combine(folder, "deck.pptx");
            StartedProgram.Input("choose " + path, "click " + Titlebar + "BtnMenuPanel/BtnSavePanel/BtnSave");
            StartedProgram.Until(() => deck.FilePath == path && !FileManager.Instance.GetFileIsDirty(deck));
            StartedProgram.Input("click " + Titlebar + "FilesPanel/FileTabList/FileTab(Clone)[" + FileManager.Instance.GetFileIndex(deck) + "]/Container/BtnCloseFile", "frames 5");
            Assert.Equal(-1, FileManager.Instance.GetFileIndex(deck));

            StartedProgram.Input("choose " + path, "click Canvas/DlgMain(Clone)/FileBtn", "click Canvas/Dlg3DPPTSetting(Clone)/container/BtnOpenFile", "frames 3");
            StartedProgram.Until(() => PPTFileRecord.Instance.GetFile(path) != null && FileManager.Instance.CurrentFile == PPTFileRecord.Instance.GetFile(path) && !FileOpeningCache.Instance.Contains(path));
            FileInstance opened = PPTFileRecord.Instance.GetFile(path);
            var items = opened.GetPage(0).ListItems;
            Assert.Equal(3, items.Count);
            ItemImageComp image = Assert.Single(items.OfType<ItemImageComp>());
            // The item is the one the editor made (its data; the open gives it a new id), not the slide's picture.
            Assert.Equal(inserted.Data.AbsolutePath, image.Data.AbsolutePath);
            Assert.Equal(inserted.Data.Width, image.Data.Width);
            Assert.Equal(cut, ((ItemDataImage)image.itemDataImage).CutImageData);
            Assert.NotNull(image.Root.GetComponentsInChildren<UnityEngine.Transform>(true).SingleOrDefault(t => t.name.StartsWith("Shape2D=")));
            Assert.Equal("kept", Assert.Single(items.OfType<ItemText>()).Text);
            Assert.Equal(ShapeBasicType.rectangle, ((ItemDataShape2D)Assert.Single(items.OfType<ItemShape2D>()).Data).CurrentShape);
            // The opened deck stays the current file for the tests after this one.
        }

        /// <summary>The left mouse button pressed and released at a point of the scene (the Player's click reaches the UI only).</summary>
        private static void Press(float x, float y)
        {
            UnityEngine.PlayerLoopHost.SetMousePosition(x, y);
            StartedProgram.Input("frames 1");
            UnityEngine.PlayerLoopHost.SetMouseButton(0, true);
            StartedProgram.Input("frames 1");
            UnityEngine.PlayerLoopHost.SetMouseButton(0, false);
            StartedProgram.Input("frames 2");
        }
    }
}

/*
 * Runs each test on a new deck added from the title bar and closes that deck afterwards. xUnit
 * builds a new instance for each test, so the constructor and Dispose bracket every test and each
 * has its own temporary folder. Input files are made in that folder: a PNG with System.Drawing,
 * MP4 and GIF with an ffmpeg process, an OBJ as text and a WAV written byte by byte. A "choose"
 * line is given before the click that opens a file dialog, and the dialog takes that path.
 * SaveDeck saves to that folder and waits for the file manager's save event. Dispose finds the
 * deck's tab through reflection and closes it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using _3DPPT_IMAGE;
using GalroRo;
using PriviZo.DataProvider.BaseData;
using PriviZo.MediaComponent;
using PriviZo.Model;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using Tests.FrameworkShell;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.EltaTix
{
    /// <summary>
    /// The editor's elements, each inserted on a new deck from the Start tab's buttons (the file dialog answered by
    /// the Player's choose line), saved with the deck by the title bar's save button and read back.
    /// </summary>
    [Collection("Program")]
    public class ElementTestsB : IDisposable
    {
        /// <summary>
        /// The insert buttons on the Start tab's shortcut bar.
        /// </summary>
        private const string Insert = "Canvas/DlgMain(Clone)/EditPanelMask/EditPanel/StartMenuBar/LeftContainer/ShortcutInsertMenubar(Clone)/";
        /// <summary>
        /// The title bar holds the file tabs, the add-file button and the save button.
        /// </summary>
        private const string Titlebar = "Canvas/DlgMain(Clone)/Titlebar/";

        /// <summary>
        /// Each instance gets its own folder; Guid format "N" gives 32 hex digits without hyphens.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "elements-" + Guid.NewGuid().ToString("N"));

        public ElementTestsB()
        {
            Directory.CreateDirectory(_folder);
            // The editor's deferred start: one job every third frame after its main window.
            StartedProgram.Input("frames 120");
            // The file count is read before the add, so exactly one new deck can be checked for.
            int files = FileManager.Instance.FileCount;
            // After the new deck is added, the Start tab is chosen, since the insert buttons are
            // on it.
            StartedProgram.Input("click " + Titlebar + "FilesPanel/BtnAddPanel/BtnAddFile", "frames 10",
                "click Canvas/DlgMain(Clone)/ToggleMenuPanel/StartToggle", "frames 2");
            Assert.Equal(files + 1, FileManager.Instance.FileCount);
        }

        /// <summary>The test's deck closed by its tab's close button (a deck left unsaved: "No" to saving it).</summary>
        public void Dispose()
        {
            // The current file is the deck this test's constructor added.
            FileInstance file = FileManager.Instance.CurrentFile;
            Transform tabs = Player.Player.Find(Titlebar + "FilesPanel/FileTabList").transform;
            // Children are checked from index 1 on, and the match less one is the FileTab(Clone)
            // index; a deck in child 3 becomes FileTab(Clone)[2]. First throws if no tab shows the
            // deck.
            int tab = Enumerable.Range(1, tabs.childCount - 1).First(i => ShowsFile(tabs.GetChild(i), file)) - 1;
            StartedProgram.Input("click " + Titlebar + "FilesPanel/FileTabList/FileTab(Clone)[" + tab + "]/Container/BtnCloseFile", "frames 5");
            // The alert only comes up when the deck is unsaved, and its centre button is the "No"
            // to saving.
            if (Player.Player.Find("Canvas/DlgAlertBox(Clone)") != null)
            {
                StartedProgram.Input("click Canvas/DlgAlertBox(Clone)/DlgConfirm/PnlContent/PnlButton/BtnConfirmCenter", "frames 5");
            }
        }

        /// <summary>A 40x20 PNG in the test's folder.</summary>
        private string Picture()
        {
            // Each call writes to the same name and replaces the file; the image's width of 40 is
            // checked after insertion.
            string png = Path.Combine(_folder, "picture.png");
            using (var bitmap = new System.Drawing.Bitmap(40, 20))
            {
                bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            }
            return png;
        }

        private static bool ShowsFile(Transform tab, FileInstance file)
        {
            // The FileTab component is found by its type name and its CheckSameFile is called
            // through reflection.
            MonoBehaviour fileTab = tab.GetComponents<MonoBehaviour>().First(c => c.GetType().Name == "FileTab");
            return (bool)fileTab.GetType().GetMethod("CheckSameFile").Invoke(fileTab, new object[] { file });
        }

        /// <summary>The path of the shown child of the shown menu bar (or dialog) of that name.</summary>
        private static string Shown(string bar, string child)
        {
            // The transform found is the first one whose name, without "(Clone)", is the bar's
            // name and which has the child path active; of several bars with that name, it skips
            // the hidden ones.
            Transform found = Player.Player.Find("Canvas").GetComponentsInChildren<Transform>()
                .First(t => t.name.Replace("(Clone)", "") == bar && t.Find(child) != null && t.Find(child).gameObject.activeInHierarchy)
                .Find(child);
            string path = null;
            // The path is built from the child up to the root. Each name gets [n] when n earlier
            // siblings have the same name, so the third "Item(Clone)" becomes "Item(Clone)[2]";
            // the first keeps its bare name.
            for (Transform t = found; t != null; t = t.parent)
            {
                Transform at = t;
                int index = t.parent == null ? 0 : Enumerable.Range(0, at.GetSiblingIndex()).Count(i => at.parent.GetChild(i).name == at.name);
                string segment = index > 0 ? t.name + "[" + index + "]" : t.name;
                path = path == null ? segment : segment + "/" + path;
            }
            return path;
        }

        private static PageInstance Page
        {
            get { return FileManager.Instance.CurrentFile.CurrentPage; }
        }

        [Fact]
        public void APictureIsInsertedAndSavedWithTheDeck()
        {
            string png = Picture();

            // The path is queued before the click so the file dialog the click opens takes it.
            StartedProgram.Input("choose " + png, "click " + Insert + "InsertImage/BtnInsertImage", "frames 10");

            ItemImageComp image = Assert.IsType<ItemImageComp>(Assert.Single(Page.ListItems));
            // The shown texture has the 40-pixel width of the bitmap.
            Assert.Equal(40, image.Root.GetComponent<RawImage>().texture.width);
            // The file at the item's AbsolutePath has the same bytes as the source PNG.
            Assert.Equal(File.ReadAllBytes(png), File.ReadAllBytes(image.Data.AbsolutePath));

            SaveDeck();
        }

        [Fact]
        public void AVideoIsInsertedFromAnMp4FileAndSavedWithTheDeck()
        {
            string film = Path.Combine(_folder, "film.mp4");
            // ffmpeg, started without the shell, makes a one-second 64x48 test pattern at 10
            // frames per second in MPEG-4. The wait for its exit makes sure the file is complete
            // before it is chosen.
            using (var ffmpeg = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("ffmpeg",
                "-v error -y -f lavfi -i testsrc=size=64x48:rate=10 -t 1 -c:v mpeg4 " + film) { UseShellExecute = false }))
            {
                ffmpeg.WaitForExit();
            }

            StartedProgram.Input("choose " + film, "click " + Insert + "InsertVedio/BtnInsertVedio", "frames 30");

            ItemVideo video = Assert.IsType<ItemVideo>(Assert.Single(Page.ListItems));
            Assert.Equal(File.ReadAllBytes(film), File.ReadAllBytes(video.Data.AbsolutePath));
            Assert.NotNull(video.Root);
            // A video, shown as one: its picture is not blurred as an audio-only one's is.
            Assert.False(video.VideoPlayer.MpCtrl.MediaPlayerView.PlayerScreenProxy.BlurEffect);
            SaveDeck();
        }

        [Fact]
        public void APageTransitionIsChosenInDlgTransitionAndSavedWithTheDeck()
        {
            const string List = "Canvas/DlgTransition(Clone)/Container/MainContainer/TransitionContainer/";
            // The fourth tile, [3], of the transition list.
            const string Item = List + "Left/Scroll View/Viewport/Content/ItemPrefab(Clone)[3]";
            StartedProgram.Input("click Canvas/DlgMain(Clone)/EditPanelMask/EditPanel/StartMenuBar/RightContainer/BtnTransition", "frames 5");
            MonoBehaviour item = Player.Player.Find(Item).GetComponents<MonoBehaviour>().First(c => c.GetType().Name == "TransitionItem");
            // The tile's effect id is read through reflection from the Data property of its
            // TransitionItem component.
            int effect = ((global::SylaTec.TransitionData)item.GetType().GetProperty("Data").GetValue(item)).EffectID;
            // The page must not already have this effect, or the check after applying would prove
            // nothing.
            Assert.NotEqual(effect, Page.pageData.EffectType);

            // A click on the tile's icon chooses it, and BtnApplyCurrent applies it to the current
            // page and closes the dialog.
            StartedProgram.Input("click " + Item + "/Main/Icon",
                "click " + List + "Right/Bottom/BtnApplyCurrent", "frames 5");

            Assert.Equal(effect, Page.pageData.EffectType);
            Assert.Null(Player.Player.Find("Canvas/DlgTransition(Clone)"));
            SaveDeck();
        }

        [Fact]
        public void DlgTransitionMarksOnlyTheTileOfThePagesTransitionAsApplied()
        {
            const string Dialog = "Canvas/DlgTransition(Clone)/Container/";
            const string Content = Dialog + "MainContainer/TransitionContainer/Left/Scroll View/Viewport/Content";
            const string Open = "click Canvas/DlgMain(Clone)/EditPanelMask/EditPanel/StartMenuBar/RightContainer/BtnTransition";
            // Tile [3] is applied and the dialog is opened again, so the tiles show the page's new
            // transition.
            StartedProgram.Input(Open, "frames 5", "click " + Content + "/ItemPrefab(Clone)[3]/Main/Icon",
                "click " + Dialog + "MainContainer/TransitionContainer/Right/Bottom/BtnApplyCurrent", "frames 5", Open, "frames 5");
            try
            {
                // Exactly one tile shows an active ApplyTip, and its effect id has to be the
                // page's.
                MonoBehaviour tile = Assert.Single(Player.Player.Find(Content).GetComponentsInChildren<MonoBehaviour>()
                    .Where(c => c.GetType().Name == "TransitionItem" && c.transform.Find("Main/ApplyTip").gameObject.activeSelf));
                Assert.Equal(Page.pageData.EffectType, ((global::SylaTec.TransitionData)tile.GetType().GetProperty("Data").GetValue(tile)).EffectID);
            }
            finally
            {
                // The dialog is closed in finally, whether or not the asserts hold.
                StartedProgram.Input("click " + Dialog + "TitleContainer/Title/BtnClose", "frames 2");
            }
        }

        [Fact]
        public void AnEffectFromTheSwitchTabOnTheCurrentPageLeftOutOfTheSelectionIsUndoneThere()
        {
            const string Pages = "Canvas/DlgMain(Clone)/OptionPanel/Left/LeftContainer/PageViewList(Clone)/Top/Scroll View/Viewport/Content/Item(Clone)";
            // Ctrl+M adds a second page, and a click on the first page entry selects that page.
            StartedProgram.Input("key LeftControl+M", "frames 10", "click " + Pages + "[0]", "frames 5");
            // The second page added to the selection and taken out again: the first is selected, the second is current.
            PlayerLoopHost.SetKey(KeyCode.LeftControl, true);
            // The first Ctrl+click on page 1 adds it to the selection and the second removes it
            // again.
            StartedProgram.Input("frames 1", "click " + Pages + "[1]", "frames 2", "click " + Pages + "[1]", "frames 2");
            PlayerLoopHost.SetKey(KeyCode.LeftControl, false);
            PageInstance current = Page;
            int before = current.pageData.EffectType;
            // Page 1 is checked to be the current page, even though it was taken out of the
            // selection.
            Assert.Same(FileManager.Instance.CurrentFile.GetPage(1), current);

            // The Switch tab's second effect, [1], is clicked while page 1 is current.
            StartedProgram.Input("click Canvas/DlgMain(Clone)/ToggleMenuPanel/SwitchToggle", "frames 5",
                "click Canvas/DlgMain(Clone)/EditPanelMask/EditPanel/SwitchMenuBar/SwitchPanel/SwitchEffectMenuBar(Clone)/SwitchEffectContainer/Top/SwitchListPanel/SwitchContainer/Viewport/Content/ItemPrefab(Clone)[1]/Main/Icon", "frames 5");
            Assert.NotEqual(before, current.pageData.EffectType);
            // Undo restores the old effect on page 1, the page the effect was applied to.
            StartedProgram.Input("key LeftControl+Z", "frames 5");
            Assert.Equal(before, current.pageData.EffectType);
        }

        [Fact]
        public void AGifIsInsertedAsAnAnimatedPictureAndSavedWithTheDeck()
        {
            string gif = Path.Combine(_folder, "moving.gif");
            // ffmpeg writes a one-second 32x24 test pattern at 5 frames per second as a GIF.
            using (var ffmpeg = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("ffmpeg",
                "-v error -y -f lavfi -i testsrc=size=32x24:rate=5 -t 1 " + gif) { UseShellExecute = false }))
            {
                ffmpeg.WaitForExit();
            }

            StartedProgram.Input("choose " + gif, "click " + Insert + "InsertImage/BtnInsertImage", "frames 30");

            ItemImageComp image = Assert.IsType<ItemImageComp>(Assert.Single(Page.ListItems));
            // The item is treated as a GIF and has a GIF component; its stored file has the GIF's
            // bytes.
            Assert.True(image.IsGifImage());
            Assert.Equal(File.ReadAllBytes(gif), File.ReadAllBytes(image.Data.AbsolutePath));
            Assert.NotNull(image.GifCompl);
            SaveDeck();
        }

        [Fact]
        public void AnAnimationIsGivenToAPictureFromTheAnimationTabAndSavedWithTheDeck()
        {
            // After the picture is inserted, the Animation tab is opened.
            StartedProgram.Input("choose " + Picture(), "click " + Insert + "InsertImage/BtnInsertImage", "frames 10",
                "click Canvas/DlgMain(Clone)/ToggleMenuPanel/ActionToggle", "frames 2");
            BaseInstance image = Assert.Single(Page.ListItems);
            // Shown gives the path of the FadeIn entry in whichever AnimationMenuBar is showing.
            StartedProgram.Input("click " + Shown("AnimationMenuBar", "Left/ActionListContainer/Top/ActionListPanel/ActionContainer/Viewport/Content/ActionItemFadeIn"), "frames 5");

            var action = Assert.Single(Page.pageData.ActionDatas);
            // The page's one action refers to the picture by its item id and to the "FadeIn"
            // template.
            Assert.Equal(image.Data.Id, action.itemId);
            Assert.Equal("FadeIn", action.actionTemplateId);
            SaveDeck();
        }

        [Fact]
        public void AMissingPictureFileInsertsNothing()
        {
            // The chosen path is never created, and the page stays empty.
            StartedProgram.Input("choose " + Path.Combine(_folder, "gone.png"), "click " + Insert + "InsertImage/BtnInsertImage", "frames 10");

            Assert.Empty(Page.ListItems);
        }

        [Fact]
        public void AModelIsInsertedFromAnObjFileAndSavedWithTheDeck()
        {
            string obj = Path.Combine(_folder, "box.obj");
            // Four vertices and two triangle faces; each face gives three indices, so the mesh
            // holds six.
            File.WriteAllText(obj, "v 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nf 1 2 3\nf 1 3 4\n");

            // The model dialog's local-insert button opens the file dialog, which takes the queued
            // OBJ path; 60 frames give the model time to load.
            StartedProgram.Input("click " + Insert + "ThreeModelResources/BtnMoreModel", "frames 2", "choose " + obj,
                "click Canvas/DlgMoreModel(Clone)/Items/BtnInsertLocal", "frames 60");

            ItemModel model = Assert.IsType<ItemModel>(Assert.Single(Page.ListItems));
            Assert.Equal(File.ReadAllText(obj), File.ReadAllText(model.Data.AbsolutePath));
            // GetComponentsInChildren with true also finds inactive objects; exactly one mesh must
            // exist, and it holds six triangle indices.
            Assert.Equal(6, Assert.Single(model.Root.GetComponentsInChildren<MeshFilter>(true)).sharedMesh.triangles.Length);
            SaveDeck();
        }

        [Fact]
        public void AnAudioIsInsertedFromAWavFileAndSavedWithTheDeck()
        {
            string wav = Path.Combine(_folder, "tone.wav");
            using (var writer = new BinaryWriter(File.Create(wav)))
            {
                // 8000 16-bit samples of a sine wave with amplitude 8000, advancing 0.3 radians
                // per sample: one second at 8000 Hz.
                short[] samples = Enumerable.Range(0, 8000).Select(i => (short)(8000 * Math.Sin(i * 0.3))).ToArray();
                // BinaryWriter writes little-endian, as WAV needs. The RIFF size is 36 plus the
                // data bytes: 36 + 16000 = 16036.
                writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                writer.Write(36 + samples.Length * 2);
                writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                // The fmt chunk: size 16, format 1 (PCM), one channel and 8000 samples per second.
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(8000);
                // The byte rate is 8000 × 1 channel × 2 bytes = 16000, and each block holds 2
                // bytes of 16 bits.
                writer.Write(16000);
                writer.Write((short)2);
                writer.Write((short)16);
                writer.Write(Encoding.ASCII.GetBytes("data"));
                // The data chunk's size is the 16000 bytes of samples that follow it.
                writer.Write(samples.Length * 2);
                foreach (short sample in samples)
                {
                    writer.Write(sample);
                }
            }

            StartedProgram.Input("choose " + wav, "click " + Insert + "InsertAudio/BtnInsertAudio", "frames 30");

            ItemAudio audio = Assert.IsType<ItemAudio>(Assert.Single(Page.ListItems));
            // The audio item's stored file holds the same bytes as the WAV written above.
            Assert.Equal(File.ReadAllBytes(wav), File.ReadAllBytes(audio.Data.AbsolutePath));
            Assert.NotNull(audio.Root);
            SaveDeck();
        }

        /// <summary>
        /// Saves the deck through the title bar's save button (the save dialog answered with a .pptx in the test's
        /// folder) and waits for the save to complete.
        /// </summary>
        private void SaveDeck()
        {
            string deck = Path.Combine(_folder, "deck.pptx");
            // The handler is attached before the save click so it cannot miss the event, and
            // detached afterwards so it does not stay on the shared FileManager.
            FileSavedEventArgs saved = null;
            EventHandler<FileSavedEventArgs> onSaved = (sender, e) => saved = e;
            FileManager.Instance.OnFileSaveCompeleted += onSaved;
            StartedProgram.Input("choose " + deck, "click " + Titlebar + "BtnMenuPanel/BtnSavePanel/BtnSave");
            // The save completes over several frames, so frames are run until the event has set
            // saved.
            RunUntil(() => saved != null);
            FileManager.Instance.OnFileSaveCompeleted -= onSaved;
            // The save has to succeed, make the deck's file path the .pptx in the test's folder
            // and leave the file not dirty.
            Assert.True(saved.Result);
            Assert.Equal(deck, FileManager.Instance.CurrentFile.FilePath);
            Assert.False(FileManager.Instance.GetFileIsDirty(FileManager.Instance.CurrentFile));
        }

        private static void RunUntil(Func<bool> done)
        {
            // At most 600 rounds of a 50 ms sleep and one frame, at least 30 seconds in all; the
            // final assert fails if the condition never held.
            for (int i = 0; i < 600 && !done(); i++)
            {
                System.Threading.Thread.Sleep(50);
                StartedProgram.Input("frames 1");
            }
            Assert.True(done());
        }
    }
}

/*
 * Drives the running program through scripted input and checks the open file's pages and items.
 * StartedProgram.Input plays clicks on UI paths, typed text, single keys and waits of whole
 * frames. Key chords and presses on the scene itself are set straight on PlayerLoopHost instead.
 * Most tests start on a page added through the page list, so items left by earlier tests in the
 * shared program do not interfere. The helpers InsertTextBox, Press, With and SetLink build up
 * that input, and the results are read from FileManager's current file and page.
 */
using System.Collections.Generic;
using Autofac;
using EltaTix;
using EltaTix.ResReplacer;
using GalroRo;
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.Hyperlink;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using SylaTec;
using Tests.FrameworkShell;
using UnityEngine;
using Xunit;

namespace Tests.EltaTix
{
    /// <summary>
    /// Tests in the xUnit collection "Program" run one after another and share one running program,
    /// so the state one test leaves, such as open dialogs or pages, is seen by the next.
    /// </summary>
    [Collection("Program")]
    public class EditingTests
    {
        /// <summary>
        /// The page list's add button lies under Bottom/BottomContainer and its page entries under
        /// Top/Scroll View.
        /// </summary>
        private const string PageList = "Canvas/DlgMain(Clone)/OptionPanel/Left/LeftContainer/PageViewList(Clone)";

        [Fact]
        public void PagesAreAddedSwitchedCopiedMovedDeletedAndTheDeleteUndoneInThePageList()
        {
            FileInstance file = FileManager.Instance.CurrentFile;
            // The index is taken before the add, because the new page is inserted right after the
            // page being shown.
            int current = file.CurrentPageIndex;
            StartedProgram.Input("click " + PageList + "/Bottom/BottomContainer/Btn_AddNewPage", "frames 5");
            // The count is taken after the add and is the baseline for the paste, the delete and
            // the undo below.
            int count = file.PageCount;
            // The new page follows the one shown, and is shown.
            Assert.Equal(current + 1, file.CurrentPageIndex);

            StartedProgram.Input("click " + PageList + "/Top/Scroll View/Viewport/Content/Item(Clone)[0]", "frames 5");
            Assert.Equal(0, file.CurrentPageIndex);
            // The mouse press on the list gives it the keyboard (FocusControl); the Player's click reaches the UI handlers only.
            FocusControl.Instance.SetFocus(UIManager.Instance.GetExistDlg<PageViewList>());
            // Copy and paste on the shown first page puts the copy right after it, at index 1,
            // which is why page 1's id is read as the copy's.
            With(KeyCode.LeftControl, "C");
            With(KeyCode.LeftControl, "V");
            string copy = file.GetPage(1).Data.Id;
            Assert.Equal(count + 1, file.PageCount);
            // Pasting selects the page's items (a picture among them takes the keyboard): the list is given it back.
            FocusControl.Instance.SetFocus(UIManager.Instance.GetExistDlg<PageViewList>());
            // Ctrl+Down moves the selected copy one place down, from index 1 to 2, as the id check
            // on page 2 confirms.
            With(KeyCode.LeftControl, "DownArrow");
            Assert.Equal(copy, file.GetPage(2).Data.Id);
            // Delete removes the selected page, the copy: the count falls back to the baseline and
            // its id is gone from the file.
            StartedProgram.Input("key Delete", "frames 5");
            Assert.Equal(count, file.PageCount);
            Assert.DoesNotContain(copy, Ids(file));
            // Undoing the delete brings the page count back to one more than the baseline.
            With(KeyCode.LeftControl, "Z");
            Assert.Equal(count + 1, file.PageCount);
        }

        [Fact]
        public void CtrlMAddsAPageAfterTheCurrentOneAndPageUpAndPageDownSwitchBetweenThem()
        {
            FileInstance file = FileManager.Instance.CurrentFile;
            StartedProgram.Input("click " + PageList + "/Bottom/BottomContainer/Btn_AddNewPage", "frames 5");
            // The new page is pressed once on the scene before the shortcut is sent.
            Press(new Vector2(300f, 300f));
            PageInstance current = file.CurrentPage;
            int count = file.PageCount;
            With(KeyCode.LeftControl, "M");
            Assert.Equal(count + 1, file.PageCount);
            // The page Ctrl+M adds sits right after the page that was current and becomes the
            // shown one.
            Assert.Equal(file.GetPageIndex(current) + 1, file.CurrentPageIndex);
            PageInstance added = file.CurrentPage;
            StartedProgram.Input("key PageUp", "frames 2");
            // Assert.Same checks that PageUp and PageDown return the very page instances, not just
            // pages at the same indexes.
            Assert.Same(current, file.CurrentPage);
            StartedProgram.Input("key PageDown", "frames 2");
            Assert.Same(added, file.CurrentPage);
        }

        [Fact]
        public void AnInsertedTextBoxIsMovedRotatedScaledAndDeletedByItsShortcutsAndTheStepsUndoneAndRedone()
        {
            BaseInstance item = InsertTextBox();
            Transform root = item.Root.transform;
            Vector3 at = root.localPosition;
            // A plain arrow key moves the selected box 10 units along local x; the 3 asks for
            // equality to three decimal places.
            StartedProgram.Input("key LeftArrow");
            Assert.Equal(at.x - 10f, root.localPosition.x, 3);
            With(KeyCode.LeftAlt, "RightArrow");
            // Alt+Right rotates about y; Unity reports euler angles from 0 up to 360, so the
            // expected angle is given as 345.
            Assert.Equal(345f, root.localEulerAngles.y, 3);
            // The width is read before Shift+Right so that the undo can be checked for the exact
            // old value and the redo for a larger one.
            float width = item.Data.Width;
            With(KeyCode.LeftShift, "RightArrow");
            Assert.True(item.Data.Width > width);
            With(KeyCode.LeftControl, "Z");
            Assert.Equal(width, item.Data.Width);
            With(KeyCode.LeftControl, "Y");
            Assert.True(item.Data.Width > width);

            // The page is kept before Delete, because the item's removal and its return by undo
            // are both checked on that page's list.
            PageInstance page = FileManager.Instance.CurrentFile.CurrentPage;
            StartedProgram.Input("key Delete", "frames 5");
            Assert.DoesNotContain(item, page.ListItems);
            With(KeyCode.LeftControl, "Z");
            Assert.Single(page.ListItems);
        }

        [Fact]
        public void HyperlinksToAWebAddressAndToAPageByItsNumberAreSetOnATextBox()
        {
            // The text box is used through IHyperlinkInstance, whose GetHyperlinkData gives the
            // link data the dialog set.
            var item = (IHyperlinkInstance)InsertTextBox();
            SetLink("type " + Link + "RightPanel/Content/FileMidPanel/PathContainer/PathInputField https://example.org/a");
            Assert.Equal("https://example.org/a", Assert.IsType<HyperlinkOpenURLData>(item.GetHyperlinkData()).Url);

            // "#1" names a page by number counting from 1: it gives a switch-page link to index 0
            // with page 0's id.
            SetLink("type " + Link + "RightPanel/Content/FileMidPanel/PathContainer/PathInputField #1");
            var page = Assert.IsType<HyperlinkSwitchPageData>(item.GetHyperlinkData());
            Assert.Equal(0, page.PageIndex);
            Assert.Equal(FileManager.Instance.CurrentFile.GetPage(0).PageID, page.PageId);

            // A lone "#" names no page: OK stays disabled and the link is kept.
            SetLink("type " + Link + "RightPanel/Content/FileMidPanel/PathContainer/PathInputField #");
            // Assert.Same shows that the earlier data object is still the one on the item, not a
            // new one.
            Assert.Same(page, item.GetHyperlinkData());
            // After the failed OK the dialog is still open, so Cancel closes it before the next
            // test.
            StartedProgram.Input("click " + Link + "RightPanel/BottomPanel/BtnCancel", "frames 5");
        }

        [Fact]
        public void AHyperlinkToPageZeroNamesNoPageAndTheLinkReopens()
        {
            var item = (IHyperlinkInstance)InsertTextBox();
            SetLink("type " + Link + "RightPanel/Content/FileMidPanel/PathContainer/PathInputField #0");
            // "#0" yields no switch-page link, since page numbers start at 1.
            Assert.IsNotType<HyperlinkSwitchPageData>(item.GetHyperlinkData());

            // Ctrl+K on the same item opens the hyperlink dialog again, and its Cancel then leaves
            // no such dialog behind.
            With(KeyCode.LeftControl, "K");
            StartedProgram.Input("click " + Link + "RightPanel/BottomPanel/BtnCancel", "frames 5");
            Assert.Null(Player.Player.Find("Canvas/DlgHyperlinkMain(Clone)"));
        }

        [Fact]
        public void ItemsAreCopiedAndPastedAllSelectedCutAndPastedBackByTheirShortcuts()
        {
            var item = (ItemText)InsertTextBox();
            item.ReplaceText("kept");
            // This is the page's own list object, so the counts below follow the paste, the cut
            // and the paste back as they happen.
            List<BaseInstance> items = FileManager.Instance.CurrentFile.CurrentPage.ListItems;
            With(KeyCode.LeftControl, "C");
            With(KeyCode.LeftControl, "V");
            Assert.Equal(2, items.Count);
            With(KeyCode.LeftControl, "A");
            // Ctrl+A selects both items; the selection is read from the Autofac container, as the
            // program resolves it.
            Assert.Equal(2, DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems().Count);
            With(KeyCode.LeftControl, "X");
            Assert.Empty(items);
            With(KeyCode.LeftControl, "V");
            // After the cut and the paste back, both items return with the text given to the
            // first, in list order.
            Assert.Equal(new[] { "kept", "kept" }, items.ConvertAll(i => ((ItemText)i).Text));
        }

        [Fact]
        public void ReplaceAllInTheTextReplacerReplacesEveryMatchInTheSelectedTextBox()
        {
            var item = (ItemText)InsertTextBox();
            // The text holds two matches of "one", and Replace All must change both of them.
            item.ReplaceText("one two one");
            // As the replace menu item (MenuItemReplaceRes) opens it for the selection.
            List<BaseInstance> selected = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            // The replacer is built on the current selection and run on it.
            new ItemResReplacer { ResReplacerFactory = new ResReplacerFactory(selected) }.Execute(ReplaceResUtility.GetSelfTarget(selected));
            const string dialog = "Canvas/DlgTextReplacer(Clone)/PnlContent/";
            StartedProgram.Input("frames 5", "type " + dialog + "PnlSearchContent/InputSearch one", "type " + dialog + "PnlReplacer/InputReplacer three",
                "click " + dialog + "PnlButton/BtnReplaceAll", "frames 5");
            Assert.Equal("three two three", item.Text);
            // An alert box appears after Replace All; it is confirmed and then the replacer is
            // closed, so no dialog is left for later tests.
            StartedProgram.Input("click Canvas/DlgAlertBox(Clone)/DlgConfirm/PnlContent/PnlButton/BtnConfirmRight", "click Canvas/DlgTextReplacer(Clone)/PnlTitleBar/BtnClose", "frames 5");
        }

        [Fact]
        public void ASpeakerNoteTypedInTheNotePanelIsKeptOnItsPage()
        {
            StartedProgram.Input("click " + PageList + "/Bottom/BottomContainer/Btn_AddNewPage", "frames 5");
            PageInstance page = FileManager.Instance.CurrentFile.CurrentPage;
            // Alt+M shows the note panel for the current page, the one the note is checked on.
            With(KeyCode.LeftAlt, "M");
            StartedProgram.Input("type Canvas/DlgMain(Clone)/OptionPanel/NotePanelView(Clone)/DlgNotePanel/ScrollView/Viewport/Content/InputFieldMod Say hello first",
                "key Return", "frames 5");
            Assert.Equal("Say hello first", page.NoteContent);
            // Alt+M is pressed again to toggle the panel back.
            With(KeyCode.LeftAlt, "M");
        }

        /// <summary>Typing ended (Return) before the 0.3 s delayed undo step has run records the edit once, not twice.</summary>
        [Fact]
        public void ASpeakerNoteEndedRightAfterTypingIsOneUndoStep()
        {
            StartedProgram.Input("click " + PageList + "/Bottom/BottomContainer/Btn_AddNewPage", "frames 5");
            With(KeyCode.LeftAlt, "M");
            // The undo steps for notes are counted after the panel is open, so only the typing
            // below adds to them.
            int before = NoteSteps();
            StartedProgram.Input("type Canvas/DlgMain(Clone)/OptionPanel/NotePanelView(Clone)/DlgNotePanel/ScrollView/Viewport/Content/InputFieldMod Once",
                "key Return", "frames 60");
            Assert.Equal(before + 1, NoteSteps());
            With(KeyCode.LeftAlt, "M");
        }

        /// <summary>On a 16:9 screen the editor's view keeps the field of view set on its manager (OriFov).</summary>
        [Fact]
        public void TheEditViewHasTheFieldOfViewSetForIt()
        {
            StartedProgram.Input("frames 30");
            Camera camera = CameraManager.MainCamera;
            // The old field of view is kept so the camera can be put back after the manager is
            // removed.
            float before = camera.fieldOfView;
            SceneViewManager view = SceneViewManager.Instance;
            try
            {
                // OriFov is set on the manager, and after two frames the camera in the Edit state
                // has to show that value.
                view.OriFov = 45f;
                StartedProgram.Input("frames 2");
                Assert.Equal(FSMStateEnum.Edit, PPTStateManager.Instance.CurState);
                Assert.Equal(45f, camera.fieldOfView, 3);
            }
            finally
            {
                // The manager's object is destroyed before the camera is reset. Unity's Destroy
                // takes effect at the end of the frame, so one frame is run first, and after it
                // nothing changes the camera's restored value.
                Object.Destroy(view.gameObject);
                StartedProgram.Input("frames 1");
                camera.fieldOfView = before;
            }
        }

        private static int NoteSteps()
        {
            // Only UndoRedoNoteContent entries in the undo list are counted, so steps recorded by
            // other edits do not change the result.
            return PriviZo.UndoRedo.UndoRedoManager.Instance.GetUndoList().FindAll(op => op is global::EltaTix.UndoRedoOperations.UndoRedoNoteContent).Count;
        }

        private const string Link = "Canvas/DlgHyperlinkMain(Clone)/Container/Content/";

        /// <summary>Ctrl+K on the selected item, the dialog's input, then OK.</summary>
        private static void SetLink(params string[] input)
        {
            // Ctrl+K first opens the hyperlink dialog on the selected item, then the given input
            // fills it, then Submit applies it.
            With(KeyCode.LeftControl, "K");
            StartedProgram.Input(input);
            StartedProgram.Input("click " + Link + "RightPanel/BottomPanel/BtnSubmit", "frames 5");
        }

        /// <summary>A text box from the insert menu, placed by a press on the scene, then left for the box itself (Esc).</summary>
        private static BaseInstance InsertTextBox()
        {
            // The insert button on the Insert tab arms text insertion on a new, empty page.
            StartedProgram.Input("click " + PageList + "/Bottom/BottomContainer/Btn_AddNewPage", "frames 5",
                "click Canvas/DlgMain(Clone)/ToggleMenuPanel/InsertToggle",
                "click Canvas/DlgMain(Clone)/EditPanelMask/EditPanel/InsertMenuBar/InsertPanel/Top/InsertText/BtnInsertText", "frames 5");
            // The press on the scene places the text box at the given screen point.
            Press(new Vector2(300f, 300f));
            StartedProgram.Input("frames 10", "key Escape", "frames 5");
            // Assert.Single fails unless the new page holds exactly the one box, and it returns
            // that box.
            return Assert.Single(FileManager.Instance.CurrentFile.CurrentPage.ListItems);
        }

        /// <summary>The left mouse button pressed and released at a point of the scene (the Player's click reaches the UI only).</summary>
        private static void Press(Vector2 at)
        {
            // Each change of mouse state is followed by its own frame, so the program sees the
            // pointer moved, then the button down, then up, each on a separate frame.
            PlayerLoopHost.SetMousePosition(at.x, at.y);
            StartedProgram.Input("frames 1");
            PlayerLoopHost.SetMouseButton(0, true);
            StartedProgram.Input("frames 1");
            PlayerLoopHost.SetMouseButton(0, false);
            StartedProgram.Input("frames 2");
        }

        /// <summary>The key pressed with a modifier held.</summary>
        private static void With(KeyCode modifier, string key)
        {
            // The modifier is held for a frame before the key and released only after it, so the
            // program sees both keys down together.
            PlayerLoopHost.SetKey(modifier, true);
            StartedProgram.Input("frames 1", "key " + key);
            PlayerLoopHost.SetKey(modifier, false);
            StartedProgram.Input("frames 5");
        }

        /// <summary>
        /// The ids are collected in page order, so a check can tell whether a page is still in the
        /// file.
        /// </summary>
        private static List<string> Ids(FileInstance file)
        {
            var ids = new List<string>();
            for (int i = 0; i < file.PageCount; i++)
            {
                ids.Add(file.GetPage(i).Data.Id);
            }
            return ids;
        }
    }
}

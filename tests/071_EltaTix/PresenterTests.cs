/*
 * Builds a two-page deck through the Player's scripted input, with notes on the first page only,
 * then plays it on two screens and checks the presenter window. Sees loads PPTPresenterMode.dll
 * from the Plugins folder, looks up UserSeesPresenter by name and reads its out pointer as a
 * string, so each check sees the window as it is at that moment. The finally block sets one screen
 * again and closes the deck, because the other tests in the "Program" collection share the running
 * program.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using EltaTix;
using GalroRo;
using PriviZo.PPTFile;
using SylaTec;
using Tests.FrameworkShell;
using UnityEngine;
using Xunit;

namespace Tests.EltaTix
{
    [Collection("Program")]
    public class PresenterTests
    {
        /// <summary>
        /// Page list panel in the main dialog; its bottom bar holds the add-page button that makes
        /// the second slide.
        /// </summary>
        private const string PageList = "Canvas/DlgMain(Clone)/OptionPanel/Left/LeftContainer/PageViewList(Clone)";

        /// <summary>What the presenter window shows (stubs/PPTPresenterMode, loaded by the program from the Plugins folder): its current slide (0: closed), and the text named.</summary>
        private delegate int SeesDelegate(string field, out IntPtr text);

        /// <summary>
        /// These two imports let Sees find UserSeesPresenter by name at run time instead of binding
        /// it with a DllImport of its own.
        /// </summary>
        [DllImport("Win32", CharSet = CharSet.Unicode)]
        private static extern IntPtr LoadLibraryW(string path);

        [DllImport("Win32", CharSet = CharSet.Ansi)]
        private static extern IntPtr GetProcAddress(IntPtr module, string name);

        [Fact]
        public void WithASecondScreenThePlayOpensThePresenterViewWithTheNotesAndItsNextButtonTurnsThePage()
        {
            // New deck, notes panel opened with Alt+M, the note typed and confirmed, the panel
            // toggled shut, and a page added: the first slide has notes and the second has none.
            StartedProgram.Input("frames 60", "key LeftControl+N", "frames 10", "key LeftAlt+M", "frames 5",
                "type Canvas/DlgMain(Clone)/OptionPanel/NotePanelView(Clone)/DlgNotePanel/ScrollView/Viewport/Content/InputFieldMod Greet the room",
                "key Return", "key LeftAlt+M", "click " + PageList + "/Bottom/BottomContainer/Btn_AddNewPage", "frames 5");
            FileInstance deck = FileManager.Instance.CurrentFile;
            Assert.Equal(2, deck.PageCount);
            try
            {
                StartedProgram.Input("screens 2", "frames 5", "key F5", "frames 20");
                Assert.Equal(FSMStateEnum.Play, PPTStateManager.Instance.CurState);
                Assert.True(PresenterViewController.Instance.IsEnterPresenterView);
                // Sees reports 0 for a closed window, so 1 here means the window is open on the
                // first slide.
                Assert.Equal(1, Sees("notes", out string notes));
                Assert.Equal("Greet the room", notes);
                Assert.NotNull(Player.Player.Find("Canvas/screenEffectImg"));

                StartedProgram.Input("presenter next", "frames 20");
                // CurrentPageIndex counts from 0 while the presenter counts slides from 1: one
                // next gives index 1 here and slide 2 below.
                Assert.Equal(1, FileManager.Instance.CurrentFile.CurrentPageIndex);
                Assert.Equal(2, Sees("picture", out string picture));
                // The picture field names a file, and a non-empty file means the slide image was
                // written.
                Assert.True(new FileInfo(picture).Length > 0);
                Sees("notes", out notes);
                // The second page never got notes, and Sees turns a null pointer into an empty
                // string.
                Assert.Equal(string.Empty, notes);

                StartedProgram.Input("presenter close", "frames 20");
                Assert.Equal(FSMStateEnum.Edit, PPTStateManager.Instance.CurState);
                Assert.Equal(0, Sees("notes", out notes));
            }
            finally
            {
                // One screen again, and the deck closed ("No" to saving it): the editor holds three decks at most.
                StartedProgram.Input("screens 1", "frames 5", "click Canvas/DlgMain(Clone)/Titlebar/FilesPanel/FileTabList/FileTab(Clone)[" + FileManager.Instance.GetFileIndex(deck) + "]/Container/BtnCloseFile", "frames 5");
                // The alert exists only when the deck asks about saving, so its button is clicked
                // only when it is found.
                if (Player.Player.Find("Canvas/DlgAlertBox(Clone)") != null)
                {
                    StartedProgram.Input("click Canvas/DlgAlertBox(Clone)/DlgConfirm/PnlContent/PnlButton/BtnConfirmCenter", "frames 5");
                }
            }
        }

        private static int Sees(string field, out string text)
        {
            IntPtr window = LoadLibraryW(Path.Combine(Application.dataPath, "Plugins/PPTPresenterMode.dll"));
            var sees = Marshal.GetDelegateForFunctionPointer<SeesDelegate>(GetProcAddress(window, "UserSeesPresenter"));
            int slide = sees(field, out IntPtr shown);
            // PtrToStringUni gives null for a null pointer; the fallback keeps text from ever
            // being null.
            text = Marshal.PtrToStringUni(shown) ?? string.Empty;
            return slide;
        }
    }
}

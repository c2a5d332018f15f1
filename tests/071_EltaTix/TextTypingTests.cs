using System;
using System.Linq;
using GalroRo;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;
using Tests.FrameworkShell;
using Xunit;

namespace Tests.EltaTix
{
    /// <summary>Typing into a 3D text: the keys the Player sends reach the editor's keyboard listener through OnGUI.</summary>
    [Collection("Program")]
    public class TextTypingTests : IDisposable
    {
        private const string Main = "Canvas/DlgMain(Clone)/";
        private const string Titlebar = Main + "Titlebar/";

        public TextTypingTests()
        {
            StartedProgram.Input("frames 120", "click " + Titlebar + "FilesPanel/BtnAddPanel/BtnAddFile", "frames 10",
                "click " + Main + "ToggleMenuPanel/InsertToggle", "frames 2");
        }

        /// <summary>The test's deck closed by its tab's close button ("No" to saving it when asked).</summary>
        public void Dispose()
        {
            ElementTestsC.CloseCurrentDeck();
        }

        private static PageInstance Page
        {
            get { return FileManager.Instance.CurrentFile.CurrentPage; }
        }

        /// <summary>
        /// A key typed while a text is selected (not edited) starts its editing and goes in at the end (ListenTextKeyboard's
        /// OnGUI); Escape ends the editing and the text keeps the keys. Keys typed while the text is edited reach its input only
        /// through the input's own OnGUI, which the code runs on Windows only: the stand-in is a Linux player, so each key here
        /// starts the editing anew.
        /// </summary>
        [Fact]
        public void KeysTypedOnASelectedTextGoIntoItsText()
        {
            StartedProgram.Input("click " + Main + "EditPanelMask/EditPanel/InsertMenuBar/InsertPanel/Top/InsertText/BtnInsertText", "key Mouse0", "frames 5",
                "key Escape", "frames 3");
            var text = (ItemText)Page.ListItems.Last();
            Assert.Equal(string.Empty, ((ItemDataText)text.Data).Text);

            StartedProgram.Input("type \"\" H", "key Escape", "type \"\" i", "key Escape", "frames 3");
            Assert.Equal("Hi", ((ItemDataText)text.Data).Text);
            Assert.Equal("Hi", text.Root.GetComponentInChildren<TextObjectInfo>().text);
        }

        [Fact]
        public void TheParagraphSpacingSetInDlgParagraphReachesTheTypedText()
        {
            const string Spacing = "Canvas/DlgParagraph(Clone)/Container/SetupPanel/Spacing/Options/Option0/InputField";
            StartedProgram.Input("click " + Main + "EditPanelMask/EditPanel/InsertMenuBar/InsertPanel/Top/InsertText/BtnInsertText", "key Mouse0", "frames 5",
                "key Escape", "type \"\" H", "key Escape", "click " + Main + "ToggleMenuPanel/FormatToggle", "frames 3");
            StartedProgram.Input("click " + ElementTestsC.PathOf("Rowspacing", "BtnRowspacing"), "frames 3",
                "click Canvas/DlgLineSpacing(Clone)/Container/BtnPrefab(Clone)[4]", "frames 3",
                "type " + Spacing + " 12", "key Return", "click Canvas/DlgParagraph(Clone)/Container/BottomBar/BtnOk", "frames 3");
            var data = (ItemDataText)Page.ListItems.Last().Data;
            Assert.Equal("H", data.Text);
            Assert.Equal(global::SylaTec.LO.ParagraphUnitConverter.PoundToPixel(12f), Assert.Single(data.ParagraphInfo).paragraphExtend.beforeParagraphLineSpacing);
        }
    }
}

using System.Collections.Generic;
using EltaTix;
using GalroRo;
using PriviZo.PPTFile;
using Tests.FrameworkShell;
using UnityEngine;
using Xunit;

namespace Tests.EltaTix
{
    [Collection("Program")]
    public class EditingTests
    {
        private const string PageList = "Canvas/DlgMain(Clone)/OptionPanel/Left/LeftContainer/PageViewList(Clone)";

        [Fact]
        public void PagesAreAddedSwitchedCopiedMovedDeletedAndTheDeleteUndoneInThePageList()
        {
            FileInstance file = FileManager.Instance.CurrentFile;
            StartedProgram.Input("click " + PageList + "/Bottom/BottomContainer/Btn_AddNewPage", "frames 5");
            int count = file.PageCount;
            Assert.Equal(count - 1, file.CurrentPageIndex);

            StartedProgram.Input("click " + PageList + "/Top/Scroll View/Viewport/Content/Item(Clone)[0]", "frames 5");
            Assert.Equal(0, file.CurrentPageIndex);
            // The mouse press on the list gives it the keyboard (FocusControl); the Player's click reaches the UI handlers only.
            FocusControl.Instance.SetFocus(UIManager.Instance.GetExistDlg<PageViewList>());
            Ctrl("C");
            Ctrl("V");
            string copy = file.GetPage(1).Data.Id;
            Assert.Equal(count + 1, file.PageCount);
            Ctrl("DownArrow");
            Assert.Equal(copy, file.GetPage(2).Data.Id);
            StartedProgram.Input("key Delete", "frames 5");
            Assert.Equal(count, file.PageCount);
            Assert.DoesNotContain(copy, Ids(file));
            Ctrl("Z");
            Assert.Equal(count + 1, file.PageCount);
        }

        /// <summary>The key pressed with Ctrl held.</summary>
        private static void Ctrl(string key)
        {
            PlayerLoopHost.SetKey(KeyCode.LeftControl, true);
            StartedProgram.Input("frames 1", "key " + key);
            PlayerLoopHost.SetKey(KeyCode.LeftControl, false);
            StartedProgram.Input("frames 5");
        }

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

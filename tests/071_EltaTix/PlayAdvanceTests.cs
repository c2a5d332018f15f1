/*
 * Drives the running program through the Player shell's input scripts (frames, keys, clicks and
 * file choices) to check how a show advances in play mode. The cases are: pages changed by a click
 * and by keys through the default transition, an item's fade-in taking the first step before the
 * page turns, a count item ending on its last number, and an empty deck that never enters play.
 * Each test builds its own deck with Ctrl+N and removes it through Close. Shown checks which of
 * two pages is current and active, and PathOf turns a found object into a path the Player can
 * click.
 */
using System.IO;
using System.Linq;
using Autofac;
using EltaTix;
using GalroRo;
using PriviZo.DynamicNumber;
using PriviZo.PPTFile;
using SylaTec;
using Tests.FrameworkShell;
using UnityEngine;
using Xunit;

namespace Tests.EltaTix
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel, so these tests take turns with the
    /// other "Program" tests on the same started program.
    /// </summary>
    [Collection("Program")]
    public class PlayAdvanceTests
    {
        [Fact]
        public void ATwoPageShowAdvancesOnAClickAndOnTheKeysThroughTheDefaultTransition()
        {
            // Ctrl+N opens a one-page deck and Ctrl+M adds a second; the frames after each key let
            // the editor apply it before the deck is read.
            StartedProgram.Input("frames 60", "key LeftControl+N", "frames 10", "key LeftControl+M", "frames 10");
            FileInstance deck = FileManager.Instance.CurrentFile;
            Assert.Equal(2, deck.PageCount);
            // The default scene's theme gives the default transition the pages' own "-1" plays.
            CustomTransitionManager transitions = DependencyInjection.Container.Resolve<CustomTransitionManager>();
            Assert.NotNull(transitions.CurrDefaultTransition);

            StartedProgram.Input("key F5", "frames 30");
            Assert.Equal(FSMStateEnum.Play, PPTStateManager.Instance.CurState);
            Shown(deck, 0);
            // A left click advances the show, and the 60 frames let the default transition finish,
            // so the first page's root is inactive again by the time Shown checks it.
            StartedProgram.Input("key Mouse0", "frames 60");
            Shown(deck, 1);
            Assert.Same(deck.GetPage(0), transitions.LastPageInstance);
            Assert.Same(deck.GetPage(1), transitions.CurrPageInstance);
            // PageUp and Space step back and forth; each key is followed by 60 frames so that each
            // transition completes before the next check.
            StartedProgram.Input("key PageUp", "frames 60");
            Shown(deck, 0);
            StartedProgram.Input("key Space", "frames 60");
            Shown(deck, 1);
            // LeftArrow goes back to the first page and PageDown returns to the second, so the
            // second page is shown only if both keys act.
            StartedProgram.Input("key LeftArrow", "frames 60", "key PageDown", "frames 60");
            Shown(deck, 1);
            StartedProgram.Input("key Escape", "frames 20");
            Assert.Equal(FSMStateEnum.Edit, PPTStateManager.Instance.CurState);
            Close(deck);
        }

        [Fact]
        public void AnItemsAnimationPlaysOnTheFirstStepAndThePageAdvancesOnTheNext()
        {
            // A blank 40x20 PNG under a unique temp name is handed to the Player with "choose"
            // before the insert button is pressed.
            string png = Path.Combine(Path.GetTempPath(), "play-" + System.Guid.NewGuid().ToString("N") + ".png");
            using (var bitmap = new System.Drawing.Bitmap(40, 20))
            {
                bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            }
            StartedProgram.Input("frames 60", "key LeftControl+N", "frames 10", "click Canvas/DlgMain(Clone)/ToggleMenuPanel/StartToggle", "frames 2",
                "choose " + png, "click Canvas/DlgMain(Clone)/EditPanelMask/EditPanel/StartMenuBar/LeftContainer/ShortcutInsertMenubar(Clone)/InsertImage/BtnInsertImage", "frames 10",
                "click Canvas/DlgMain(Clone)/ToggleMenuPanel/ActionToggle", "frames 2");
            // The fade-in entry is looked up by name among the active objects under the canvas,
            // because its place in the action panel is not fixed; First throws if no active one
            // exists.
            Transform fadeIn = Player.Player.Find("Canvas").GetComponentsInChildren<Transform>().First(t => t.name == "ActionItemFadeIn" && t.gameObject.activeInHierarchy);
            // Clicking the entry gives the just-inserted picture its fade-in action, and Ctrl+M
            // adds a second page so the next step has somewhere to go.
            StartedProgram.Input("click " + PathOf(fadeIn), "frames 5", "key LeftControl+M", "frames 10");
            FileInstance deck = FileManager.Instance.CurrentFile;
            Assert.Single(deck.GetPage(0).pageData.ActionDatas);

            StartedProgram.Input("key F5", "frames 30");
            Shown(deck, 0);
            Assert.Equal(0, PlayActionControl.Instance.GetPlayedCompletedActionNum(deck.GetPage(0)));
            // The first Space plays the animation instead of turning the page. The 120 frames give
            // it time to complete, so the completed count moves from 0 to 1 while page 0 stays
            // shown.
            StartedProgram.Input("key Space", "frames 120");
            Shown(deck, 0);
            Assert.Equal(1, PlayActionControl.Instance.GetPlayedCompletedActionNum(deck.GetPage(0)));
            StartedProgram.Input("key Space", "frames 60");
            Shown(deck, 1);
            StartedProgram.Input("key Escape", "frames 20");
            Close(deck);
        }

        [Fact]
        public void ACountSetToStopAtItsEndKeepsItsLastNumberWhenItEndsInTheShow()
        {
            const string Insert = "Canvas/DlgMain(Clone)/EditPanelMask/EditPanel/InsertMenuBar/InsertPanel/";
            // The counting number of the entry list (1 to 100 in a second), which stops at its end.
            StartedProgram.Input("frames 60", "key LeftControl+N", "frames 10", "click Canvas/DlgMain(Clone)/ToggleMenuPanel/InsertToggle",
                "click " + Insert + "Second/InsertDynamicNumber/BtnInsertDynamicNumber", "frames 3",
                "click Canvas/DlgDynamicNumber(Clone)/Container/Content/Items/Prefab(Clone)[1]", "frames 3");
            FileInstance deck = FileManager.Instance.CurrentFile;
            // Assert.Single fails unless the count is the page's only item, and IsType returns it
            // typed for the checks on its data.
            ItemDynamicNumber number = Assert.IsType<ItemDynamicNumber>(Assert.Single(deck.GetPage(0).ListItems));
            Assert.Equal(DynamicNumberType.Growth_Normal, number.ItemData.numberData.type);
            Assert.Equal(DynamicNumberPlayOver.StopEnd, number.ItemData.endPlayDo);

            StartedProgram.Input("key F5", "frames 5");
            Assert.Equal(PriviZo.DynamicNumber.AnimationState.Play, number.AniState);
            // Until polls frames until the count reports Stop, and the next 5 frames let its text
            // catch up before it is read.
            StartedProgram.Until(() => number.AniState == PriviZo.DynamicNumber.AnimationState.Stop);
            StartedProgram.Input("frames 5");

            // A count from 1 to 100 set to StopEnd keeps its final number, so the text reads "100"
            // rather than a restart value.
            Assert.Equal("100", number.Root.GetComponentInChildren<PriviZo.FlyingText3D.TextObjectInfo>().text);
            StartedProgram.Input("key Escape", "frames 20");
            Close(deck);
        }

        [Fact]
        public void AnEmptyDeckDoesNotPlay()
        {
            StartedProgram.Input("frames 60", "key LeftControl+N", "frames 10",
                "click Canvas/DlgMain(Clone)/OptionPanel/Left/LeftContainer/PageViewList(Clone)/Top/Scroll View/Viewport/Content/Item(Clone)[0]", "frames 5");
            FileInstance deck = FileManager.Instance.CurrentFile;
            // The mouse press on the list gives it the keyboard (FocusControl); the Player's click reaches the UI handlers only.
            FocusControl.Instance.SetFocus(UIManager.Instance.GetExistDlg<PageViewList>());
            // With page 0 selected and the list holding the keyboard focus, Delete removes the
            // deck's only page.
            StartedProgram.Input("key Delete", "frames 5");
            Assert.Equal(0, deck.PageCount);

            StartedProgram.Input("key F5", "frames 20");
            Assert.Equal(FSMStateEnum.Edit, PPTStateManager.Instance.CurState);
            Close(deck);
        }

        /// <summary>
        /// The path is built from the found object up to the root. At each level, earlier siblings
        /// with the same name are counted, and "[n]" is added only when n is above 0. For example,
        /// an Item(Clone) preceded by one sibling of that name under Content becomes
        /// ".../Content/Item(Clone)[1]". The root always gets index 0.
        /// </summary>
        private static string PathOf(Transform found)
        {
            string path = null;
            for (Transform t = found; t != null; t = t.parent)
            {
                Transform at = t;
                int index = t.parent == null ? 0 : Enumerable.Range(0, at.GetSiblingIndex()).Count(i => at.parent.GetChild(i).name == at.name);
                path = (index > 0 ? t.name + "[" + index + "]" : t.name) + (path == null ? "" : "/" + path);
            }
            return path;
        }

        /// <summary>The test's deck closed by its tab's close button, unsaved (the editor keeps three decks open at most).</summary>
        private static void Close(FileInstance deck)
        {
            const string Tabs = "Canvas/DlgMain(Clone)/Titlebar/FilesPanel/FileTabList";
            Transform tabs = Player.Player.Find(Tabs).transform;
            // Tab children 1 to childCount-1 are searched, skipping child 0. The FileTab component
            // is found by type name and asked through reflection whether it holds the deck.
            // Subtracting 1 gives its index among the "FileTab(Clone)" children; a deck at child 2
            // is clicked as FileTab(Clone)[1]. First throws if no tab matches.
            int tab = Enumerable.Range(1, tabs.childCount - 1).First(i =>
            {
                MonoBehaviour fileTab = tabs.GetChild(i).GetComponents<MonoBehaviour>().First(c => c.GetType().Name == "FileTab");
                return (bool)fileTab.GetType().GetMethod("CheckSameFile").Invoke(fileTab, new object[] { deck });
            }) - 1;
            StartedProgram.Input("click " + Tabs + "/FileTab(Clone)[" + tab + "]/Container/BtnCloseFile", "frames 5");
            // An alert box appears when the deck has unsaved changes, and its centre confirm
            // button lets the close go through without saving.
            if (Player.Player.Find("Canvas/DlgAlertBox(Clone)") != null)
            {
                StartedProgram.Input("click Canvas/DlgAlertBox(Clone)/DlgConfirm/PnlContent/PnlButton/BtnConfirmCenter", "frames 5");
            }
            Assert.DoesNotContain(deck, Enumerable.Range(0, FileManager.Instance.FileCount).Select(FileManager.Instance.GetFile));
        }

        /// <summary>
        /// This check only works for two-page decks, because 1 - page names the other page only
        /// when page is 0 or 1.
        /// </summary>
        private static void Shown(FileInstance deck, int page)
        {
            Assert.Equal(page, deck.CurrentPageIndex);
            Assert.True(deck.GetPage(page).Root.activeSelf);
            Assert.False(deck.GetPage(1 - page).Root.activeSelf);
        }
    }
}

/*
 * UI tests that drive the running editor through StartedProgram.Input command lines (frames to
 * wait, click, type, key, choose) aimed at object paths that Player.Player.Find resolves under the
 * canvas, then check the editor's own objects and the dialogs shown. The tests cover the scene
 * dialog, the foreground menu and dialog, the action window and its tree, and the text background
 * dialog. Most tests open by running 60 frames and picking a menu tab, so that tab's buttons are
 * present before they are clicked. State that outlives a test is handed back before it ends: the
 * server host in a finally block, and the text background setting through WriteJson. The Program
 * collection keeps these tests from running in parallel with the other classes in it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using EffectBackGround;
using EltaTix;
using GalroRo;
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.PPTPage;
using SylaTec;
using Tests.FrameworkShell;
using Tests.Resources;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.EltaTix
{
    /// <summary>
    /// The page's scene and foreground, each from the Start tab's buttons and their dialogs.
    /// </summary>
    [Collection("Program")]
    public class ElementTestsD
    {
        /// <summary>
        /// Paths are built by appending child names to this string, so it keeps its trailing slash.
        /// </summary>
        private const string Start = "Canvas/DlgMain(Clone)/EditPanelMask/EditPanel/StartMenuBar/RightContainer/";

        /// <summary>
        /// Read again on each use, so after a page is added or switched it gives whatever page is
        /// current at that moment.
        /// </summary>
        private static PageInstance Page
        {
            get { return FileManager.Instance.CurrentFile.CurrentPage; }
        }

        [Fact]
        public void DlgScenePreviewAppliesNoSceneWithoutTheServiceAndListsAndChoosesOneOfIt()
        {
            const string Dlg = "Canvas/DlgScenePreview(Clone)/Container/Bg2/";
            StartedProgram.Input("frames 60", "click Canvas/DlgMain(Clone)/ToggleMenuPanel/StartToggle", "frames 2");
            // Taken before the dialog opens, so the check after the disabled Apply click can
            // compare by reference and show the scene was not replaced.
            SceneData scene = SceneDataManager.Instance.CurrentScene;

            StartedProgram.Input("click " + Start + "EditBackgroundPanel", "frames 5");

            // Nothing serves the program's scene service host: the dialog says the scene list's request failed, and nothing
            // is chosen to apply.
            Assert.Equal(MultiLanguageDef.Scene_SceneDataManager_RequestSceneError,
                Player.Player.Find("Canvas/DlgToast(Clone)/Container/Tip").GetComponent<Text>().text);
            // The tag bar set up (its rows of tags spaced).
            Assert.NotEqual(0, Player.Player.Find(Dlg + "Top/TagBar/Mask/VerticalLayoutGroup/FlowLayoutGroup").GetComponent<FlowLayoutGroup>().SpacingX);
            // No scene is selected, so Apply is disabled; the click after it checks that pressing
            // it anyway neither changes nor starts loading a scene.
            Assert.False(Player.Player.Find(Dlg + "Bottom/ApplyBtn").GetComponent<Button>().interactable);
            StartedProgram.Input("click " + Dlg + "Bottom/ApplyBtn", "frames 5");
            Assert.Same(scene, SceneDataManager.Instance.CurrentScene);
            Assert.Null(SceneDataManager.Instance.LoadingScene);
            StartedProgram.Input("click " + Dlg + "Top/Close", "frames 5");
            Assert.Null(Player.Player.Find("Canvas/DlgScenePreview(Clone)"));

            // The service's scene (used three times) listed, as the editor asks once its scenes are read
            // (AppManager.OnPPTSceneCreated), and chosen in the dialog.
            FieldInfo host = typeof(ServerManager).GetField("_host", BindingFlags.NonPublic | BindingFlags.Instance);
            // The private host is read by reflection so the finally block can put it back. The
            // Guid suffix keeps the id from matching any scene already listed.
            string kept = (string)host.GetValue(ServerManager.Instance), id = "hall" + Guid.NewGuid().ToString("N");
            // The finally block sits inside the using, so the server is stopped and the host
            // restored before the fixture is disposed.
            using (var platform = new ResourceServerFixture())
            {
                platform.PublishScene(id, "Hall", platform.PublishSceneFile());
                // Maps the new id to 3 uses; the wait below only ends once that count has reached
                // the scene data, which shows both the list and the counts were read.
                File.WriteAllText(Path.Combine(platform.Folder, "scenes", "used_times.json"), "{\"" + id + "\": 3}");
                // The host is set before RequestServer is called, so that request goes to the
                // fixture's server.
                host.SetValue(ServerManager.Instance, platform.Server.Url);
                try
                {
                    SceneDataManager.Instance.RequestServer();
                    // The ?. lets the wait go on while the scene is not listed yet and
                    // GetSceneData gives null.
                    StartedProgram.Until(() => SceneDataManager.Instance.GetSceneData(id)?.UsedTimes == 3);
                    StartedProgram.Input("click " + Start + "EditBackgroundPanel", "frames 5");
                    // The item is picked by the id of its data, not by its position in the list;
                    // the ?. skips items that have no data.
                    Transform item = Player.Player.Find(Dlg + "SceneList/SceneLayout").GetComponentsInChildren<ScenePreviewItem>()
                        .First(i => i.GetData()?.SceneData.Id == id).transform;
                    StartedProgram.Input("click " + StartedProgram.PathOf(item), "frames 2");

                    Assert.Equal("Hall", item.Find("Title").GetComponent<Text>().text);
                    Assert.True(item.Find("Title/3D").gameObject.activeSelf);
                    Assert.Equal(id, Player.Player.Find(Dlg + "SceneList/SceneLayout").GetComponent<ScenePreviewLayout>().SelectSceneData.Id);
                    // Only the start is checked: the description is the scene's name, a space, and
                    // more text after it.
                    Assert.StartsWith("Hall ", Player.Player.Find(Dlg + "Bottom/SceneDescription").GetComponent<Text>().text);
                    Assert.True(Player.Player.Find(Dlg + "Bottom/ApplyBtn").GetComponent<Button>().interactable);
                }
                finally
                {
                    // The dialog is closed first so it is not left open for the tests that follow.
                    StartedProgram.Input("click " + Dlg + "Top/Close", "frames 5");
                    // The list's request failing again, as at the start, and the program's host given back.
                    platform.Server.Stop();
                    SceneDataManager.Instance.RequestServer();
                    StartedProgram.Until(() => !(bool)typeof(SceneDataManager).GetField("_requestOnlineSceneDataSuccess", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(SceneDataManager.Instance));
                    host.SetValue(ServerManager.Instance, kept);
                }
            }
        }

        [Fact]
        public void TheForegroundDialogOpensFromItsMenuAndClearingAPageWithoutOneLeavesItWithout()
        {
            const string Dlg = "Canvas/DlgForeground(Clone)/BGBottom/";
            // The foreground dialog is reached through the DlgMoreForeground menu; BtnAll picks
            // the category that lists every foreground.
            StartedProgram.Input("frames 60", "click Canvas/DlgMain(Clone)/ToggleMenuPanel/StartToggle", "frames 2",
                "click " + Start + "BtnForeground", "frames 2", "click Canvas/DlgMoreForeground(Clone)/Items/BtnSetForeground", "frames 5",
                "click " + Dlg + "CategoryPanel/CategoryLayout/BtnAll", "frames 5");

            // Opening the dialog closes the menu it came from.
            Assert.Null(Player.Player.Find("Canvas/DlgMoreForeground(Clone)"));
            Assert.NotNull(Player.Player.Find("Canvas/DlgForeground(Clone)"));
            // The dialog is closed and the menu opened again, this time to clear a page that has
            // no foreground.
            StartedProgram.Input("click " + Dlg + "BGTop/BtnClose", "frames 2",
                "click " + Start + "BtnForeground", "frames 2", "click Canvas/DlgMoreForeground(Clone)/Items/BtnClearCurrForeground", "frames 5");

            Assert.Null(Player.Player.Find("Canvas/DlgForeground(Clone)"));
            // The page has no decoration, and clearing it shows no loading dialog.
            Assert.Null(ForegroundControl.GetForegroundDecorationFromPage(Page));
            Assert.Null(Player.Player.Find("Canvas/DlgLoadingForeground(Clone)"));
        }
        [Fact]
        public void TheActionWindowListsTheAnimationGivenToAPicture()
        {
            const string Window = "Canvas/DlgMain(Clone)/OptionPanel/Right/DlgActionWindow(Clone)/";
            // A blank 40 by 20 PNG under a unique temp name, so that runs do not collide.
            string png = Path.Combine(Path.GetTempPath(), "actions-" + Guid.NewGuid().ToString("N") + ".png");
            using (var bitmap = new System.Drawing.Bitmap(40, 20))
            {
                bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            }
            // A new page is added first, so the page's action list starts out empty. The choose
            // line is queued before the insert click, so the file dialog that the click opens is
            // answered with the PNG.
            StartedProgram.Input("frames 60", "click Canvas/DlgMain(Clone)/OptionPanel/Left/LeftContainer/PageViewList(Clone)/Bottom/BottomContainer/Btn_AddNewPage", "frames 5",
                "click Canvas/DlgMain(Clone)/ToggleMenuPanel/StartToggle", "frames 2", "choose " + png,
                "click Canvas/DlgMain(Clone)/EditPanelMask/EditPanel/StartMenuBar/LeftContainer/ShortcutInsertMenubar(Clone)/InsertImage/BtnInsertImage", "frames 10",
                "click Canvas/DlgMain(Clone)/ToggleMenuPanel/ActionToggle", "frames 2");
            // The bar is matched by the start of its name and by being active, and the first such
            // match is taken.
            Transform bar = Player.Player.Find("Canvas").GetComponentsInChildren<Transform>()
                .First(t => t.name.StartsWith("AnimationMenuBar") && t.gameObject.activeInHierarchy);
            // FadeIn is applied to the picture that was just inserted; the window is then opened
            // from the same bar.
            StartedProgram.Input("click " + PathOf(bar) + "/Left/ActionListContainer/Top/ActionListPanel/ActionContainer/Viewport/Content/ActionItemFadeIn", "frames 5",
                "click " + PathOf(bar) + "/Left/ActionOperationPanel/BtnActionWindow", "frames 5");

            // Exactly one action was added, and it came from the FadeIn template.
            Assert.Equal("FadeIn", Assert.Single(Page.pageData.ActionDatas).actionTemplateId);
            // One row (the template row stays hidden), named after the animation.
            ActionWindowTreeItem row = Assert.Single(Player.Player.Find(Window + "Container/Scroll View/Viewport/Content").GetComponentsInChildren<ActionWindowTreeItem>());
            Assert.Equal(ActionHelper.GetActionName("FadeIn"), row.transform.Find("Name").GetComponent<Text>().text);
            // The only row is numbered 1.
            Assert.Equal("1", row.transform.Find("Number").GetComponent<Text>().text);
            StartedProgram.Input("click " + Window + "Container/Title/BtnCloseForm", "frames 2");
            // Closing removes the window, so the lookup finds nothing.
            Assert.Null(Player.Player.Find(Window));
        }

        [Fact]
        public void ANodeOfTheActionWindowsTreeOpensWhenToldToExpandAndClosesWhenToldToShrink()
        {
            const string Window = "Canvas/DlgMain(Clone)/OptionPanel/Right/DlgActionWindow(Clone)/";
            StartedProgram.Input("frames 60", "click Canvas/DlgMain(Clone)/ToggleMenuPanel/ActionToggle", "frames 2");
            Transform bar = Player.Player.Find("Canvas").GetComponentsInChildren<Transform>()
                .First(t => t.name.StartsWith("AnimationMenuBar") && t.gameObject.activeInHierarchy);
            StartedProgram.Input("click " + PathOf(bar) + "/Left/ActionOperationPanel/BtnActionWindow", "frames 5");
            var tree = Player.Player.Find(Window + "Container/Scroll View").GetComponent<ActionWindowTree>();
            // A root node (no parent) and a child under it are added straight through the tree's
            // API, so the root has something to expand and shrink.
            UTreeItem node = tree.AddItem<ActionWindowTreeItem>(null);
            tree.AddItem<ActionWindowTreeItem>(node);
            try
            {
                // A node is added open: told to expand it stays open; told to shrink it closes, and opens again.
                tree.ExpandTreeItem(node.treeData);
                Assert.True(node.treeData.Expand);
                tree.ShrinkTreeItem(node.treeData);
                Assert.False(node.treeData.Expand);
                tree.ExpandTreeItem(node.treeData);
                Assert.True(node.treeData.Expand);
            }
            finally
            {
                // The root is removed and the window closed in finally, whether or not the asserts
                // pass.
                tree.RemoveItem(node.treeData);
                StartedProgram.Input("click " + Window + "Container/Title/BtnCloseForm", "frames 2");
            }
        }

        [Fact]
        public void ATextBackgroundIsChosenForANewTextInDlgTextBackground()
        {
            const string Main = "Canvas/DlgMain(Clone)/";
            const string Dlg = "Canvas/DlgMain(Clone)/OptionPanel/Right/DlgTextBackground(Clone)/Root/";
            StartedProgram.Input("frames 60", "click " + Main + "ToggleMenuPanel/InsertToggle",
                "click " + Main + "EditPanelMask/EditPanel/InsertMenuBar/InsertPanel/Top/InsertText/BtnInsertText", "key Mouse0", "frames 5",
                "click " + Main + "ToggleMenuPanel/FormatToggle", "frames 3",
                "click " + Main + "EditPanelMask/EditPanel/FormatMenuBar/TextFormatMenuBar(Clone)/WordArtMenuBar(Clone)/Top/BtnTextBG", "frames 5");
            // The third static item, by index; the asserts below expect it to give StaticType3.
            const string Item = Dlg + "TabPage/StaticPage/ScrollView/Viewport/Content/TextBackgroundItem(Clone)[2]/root";
            // The text just inserted is the last item in the page's list.
            BaseInstance text = Page.ListItems.Last();
            // TextBackgroundJson is looked up by name in DlgTextBackground's assembly and called
            // as a static method (null target). The value it reads now is written back at the end
            // of the test.
            Type json = typeof(DlgTextBackground).Assembly.GetType("EltaTix.TextBackgroundJson");
            object chosen = json.GetMethod("ReadJson").Invoke(null, null);
            StartedProgram.Input("click " + Item, "frames 5");

            Assert.Equal((int)EffectBackTypeEnum.StaticType3, ((ItemDataText)text.Data).effectBackTypeEnum);
            Assert.Equal(EffectBackTypeEnum.StaticType3, Assert.Single(text.Root.GetComponentsInChildren<EffectObject>()).EffectType);
            // The chosen item's button is disabled while its background is in use.
            Assert.False(Player.Player.Find(Item).GetComponentInParent<Button>().interactable);
            // The text keeps the size fitted around it: at least the background's minimum, its padding inside.
            var item = (ItemText)text;
            // The lower bound is the min_height configured for StaticType3.
            Assert.True(item.Height >= EffectCommon.Instance.AllConfForEnums[EffectBackTypeEnum.StaticType3].min_height);

            // Clear removes the background from the text and sets its type back to None.
            StartedProgram.Input("click " + Dlg + "TabPage/Bottom/BtnClear", "frames 5");
            Assert.Equal((int)EffectBackTypeEnum.None, ((ItemDataText)text.Data).effectBackTypeEnum);
            Assert.Empty(text.Root.GetComponentsInChildren<EffectObject>());
            // The placeholder put in for the background is gone, the padding is the default again, the size still holds it.
            Assert.Equal("", item.Text);
            // The vertical padding must equal the default, and the height must be greater than
            // that padding alone.
            Assert.Equal(item.DefaultPadding.Vertical, item.Padding.Vertical);
            Assert.True(item.Height > item.Padding.Vertical);
            StartedProgram.Input("click " + Dlg + "Title/BtnClose", "frames 2");
            // New texts take the last background chosen: none again for the tests after this one.
            json.GetMethod("WriteJson").Invoke(null, new[] { chosen });
        }

        /// <summary>
        /// Builds a path from the root down to the given transform. A name repeated among siblings
        /// gets [n], where n counts the earlier siblings of the same name, and the first of a name
        /// gets no index. Example: with siblings A, Item, B, Item, the last one counts one earlier
        /// Item among indices 0 to 2 and becomes "Item[1]".
        /// </summary>
        private static string PathOf(Transform shown)
        {
            // Starting from null means the shown transform's own name becomes the last segment,
            // with no trailing slash.
            string path = null;
            for (Transform t = shown; t != null; t = t.parent)
            {
                Transform at = t;
                // A transform with no parent is the root; it gets index 0 and so no brackets.
                int index = t.parent == null ? 0 : Enumerable.Range(0, t.GetSiblingIndex()).Count(i => at.parent.GetChild(i).name == at.name);
                string segment = index > 0 ? t.name + "[" + index + "]" : t.name;
                path = path == null ? segment : segment + "/" + path;
            }
            return path;
        }
    }
}

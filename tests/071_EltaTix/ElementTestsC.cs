using System;
using System.IO;
using System.Linq;
using EltaTix;
using _3DPPT_IMAGE;
using GalroRo;
using PriviZo.Form;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.ThreeDChart;
using Tests.FrameworkShell;
using UnityEngine;
using Xunit;

namespace Tests.EltaTix
{
    /// <summary>
    /// The editor's elements that have a dialog or bar of their own (3D chart, photo wall, table style, paragraph), each
    /// on a new deck, inserted and formatted from its menu and dialog; the chart and the photo wall saved and opened again.
    /// </summary>
    [Collection("Program")]
    public class ElementTestsC : IDisposable
    {
        private const string Main = "Canvas/DlgMain(Clone)/";
        private const string Insert = Main + "EditPanelMask/EditPanel/InsertMenuBar/InsertPanel/";
        private const string Titlebar = Main + "Titlebar/";

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "elementsC-" + Guid.NewGuid().ToString("N"));

        public ElementTestsC()
        {
            Directory.CreateDirectory(_folder);
            StartedProgram.Input("frames 120", "click " + Titlebar + "FilesPanel/BtnAddPanel/BtnAddFile", "frames 10",
                "click " + Main + "ToggleMenuPanel/InsertToggle", "frames 2");
        }

        public void Dispose()
        {
            CloseCurrentDeck();
        }

        /// <summary>The current deck closed by its tab's close button ("No" to saving it when asked).</summary>
        internal static void CloseCurrentDeck()
        {
            FileInstance file = FileManager.Instance.CurrentFile;
            StartedProgram.Input("click " + Titlebar + "FilesPanel/FileTabList/FileTab(Clone)[" + FileManager.Instance.GetFileIndex(file) + "]/Container/BtnCloseFile", "frames 5");
            if (Player.Player.Find("Canvas/DlgAlertBox(Clone)") != null)
            {
                StartedProgram.Input("click Canvas/DlgAlertBox(Clone)/DlgConfirm/PnlContent/PnlButton/BtnConfirmCenter", "frames 5");
            }
        }

        private static PageInstance Page
        {
            get { return FileManager.Instance.CurrentFile.CurrentPage; }
        }

        /// <summary>The Player's path of the shown object of that name under the canvas, then that path under it.</summary>
        internal static string PathOf(string name, string below = "")
        {
            Transform found = Player.Player.Find("Canvas").GetComponentsInChildren<Transform>().First(t => t.name == name && t.gameObject.activeInHierarchy);
            string path = below;
            for (Transform t = found; t != null; t = t.parent)
            {
                Transform at = t;
                int index = t.parent == null ? 0 : Enumerable.Range(0, at.GetSiblingIndex()).Count(i => at.parent.GetChild(i).name == at.name);
                path = (index > 0 ? t.name + "[" + index + "]" : t.name) + (path.Length > 0 ? "/" + path : "");
            }
            return path;
        }

        [Fact]
        public void AChartIsInsertedFromItsTemplateAndItsDataEditedInTheChartEditPanel()
        {
            StartedProgram.Input("click " + Insert + "Top/Insert3DChart/BtnInsert3DChart", "frames 3",
                "click Canvas/DlgInsertChartPanel(Clone)/ChartTemplate/ChartTemplateContent/ChartTemplateItem(Clone)/InsertBtn", "frames 10");
            ItemChart chart = Assert.IsType<ItemChart>(Assert.Single(Page.ListItems));
            Assert.Equal(ChartType.Histogram, chart.ChartInfo.chartType);
            Assert.Equal("4", chart.ChartInfo.table.Rows[1].RowItems[1].Value);
            Assert.NotNull(chart.Root.GetComponentInChildren<GraphAndChart>());
            Assert.Null(Player.Player.Find("Canvas/DlgInsertChartPanel(Clone)"));

            // Row 1, column 1 of the panel's table (its first row is the column names, each row's first child its number).
            string body = PathOf("ChartTableBody");
            StartedProgram.Input("type " + body + "/ChartRow(Clone)[1]/ChartTableCell(Clone)[1] 7", "key Return", "frames 2",
                "click " + PathOf("ConfirmBtn"), "frames 5");
            Assert.Equal("7", chart.ChartInfo.table.Rows[1].RowItems[1].Value);
            Assert.Equal(4, chart.ChartInfo.table.rowCount);

            // The Format tab's chart bar: its next page of styles is the line charts'; the first of them applied.
            StartedProgram.Input("click " + Main + "ToggleMenuPanel/FormatToggle", "frames 3");
            string styles = PathOf("ChartMenuBar(Clone)", "ChangeStyle/StylePart/");
            StartedProgram.Input("click " + styles + "TurnPage/BtnDown", "frames 2", "click " + styles + "DefaultStyleGroup/StyleItem(Clone)", "frames 5");
            Assert.Equal(ChartType.Line, chart.ChartInfo.chartType);
            Assert.Equal(ChartType.Line, chart.Root.GetComponentInChildren<GraphAndChart>().chartInfo.chartType);

            // A value below an empty row: the table has a gap, the alert says so and the chart keeps its data.
            StartedProgram.Input("type " + body + "/ChartRow(Clone)[5]/ChartTableCell(Clone)[1] 3", "key Return", "frames 2",
                "click " + PathOf("ConfirmBtn"), "frames 5");
            Assert.NotNull(Player.Player.Find("Canvas/DlgAlertBox(Clone)"));
            Assert.Equal(4, chart.ChartInfo.table.rowCount);
            StartedProgram.Input("click Canvas/DlgAlertBox(Clone)/DlgConfirm/PnlContent/PnlButton/BtnConfirmLeft", "frames 3");
            Assert.Null(Player.Player.Find("Canvas/DlgAlertBox(Clone)"));
            // The panel closed: the right side shows again what it showed before.
            StartedProgram.Input("click " + PathOf("DlgChartEdit(Clone)", "Title/ButtonExit"), "frames 2");
            Assert.False(Player.Player.Find("Canvas").GetComponentsInChildren<Transform>().Any(t => t.name == "DlgChartEdit(Clone)" && t.gameObject.activeInHierarchy));

            ItemChart opened = Assert.IsType<ItemChart>(Assert.Single(SaveAndOpen().GetPage(0).ListItems));
            Assert.Equal("7", opened.ChartInfo.table.Rows[1].RowItems[1].Value);
            Assert.Equal(ChartType.Line, opened.ChartInfo.chartType);
            Assert.NotNull(opened.Root.GetComponentInChildren<GraphAndChart>());
        }

        [Fact]
        public void APhotoWallOfTwoPicturesIsInsertedInTheStyleChosenInItsDialog()
        {
            const string Dlg = "Canvas/DlgSelectPhotoWall(Clone)/Panel/";
            string[] pictures = { Picture("a.png", 40), Picture("b.png", 30) };
            StartedProgram.Input("click " + Insert + "Top/InsertImage/BtnMoreImage", "frames 2",
                "click Canvas/DlgMoreImage(Clone)/Items/BtnInsertImageListImageWall", "frames 3",
                "click " + Dlg + "Body/LeftPanel/TogPrimarySecondary", "frames 3",
                "choose " + pictures[0], "choose " + pictures[1], "click " + Dlg + "Bottom/BtnConfirm", "frames 10");

            PhotoWallComp wall = Assert.IsType<PhotoWallComp>(Assert.Single(Page.ListItems));
            Assert.Equal(PhotoWallShowType.PrimarySecondary, wall.itemDataPhotoWall.ShowType);
            Assert.Equal(2, wall.itemDataPhotoWall.ImgPathList.Count);
            Assert.Equal(2, wall.imageItemList.Count);
            Assert.Null(Player.Player.Find("Canvas/DlgSelectPhotoWall(Clone)"));

            // The Format tab's photo wall bar: another style (the pointer over it), then the play mode "on a click".
            string bar = PathOf("PhotoWallBar(Clone)", "");
            string style = bar + "/PanelItemShowType/Left/Viewport/Content/ItemShowType(Clone)";
            StartedProgram.Input("point " + style, "click " + style, "frames 3",
                "click " + bar + "/ItemActionPlayMode", "click " + bar + "/ItemActionPlayMode/PanelDown/Group/ItemClick", "frames 3");
            Assert.Equal(PhotoWallShowType.TypeExtend, wall.itemDataPhotoWall.ShowType);
            Assert.Equal(PhotoWallPlayMode.ClickPlay, wall.itemDataPhotoWall.PlayMode);

            // A wall keeps at least two pictures: removing one of its two (the close button of the picture under the
            // pointer) is refused with an alert.
            string picture = bar + "/DivItemImage/PanelItemImage/GroupItemImage/ItemImage(Clone)";
            StartedProgram.Input("point " + picture, "click " + picture + "/BtnClose", "frames 3");
            Assert.NotNull(Player.Player.Find("Canvas/DlgSimpleAlert(Clone)"));
            Assert.Equal(2, wall.imageItemList.Count);
            StartedProgram.Input("click Canvas/DlgSimpleAlert(Clone)/Container/BtnConfirm", "frames 2");
            Assert.Null(Player.Player.Find("Canvas/DlgSimpleAlert(Clone)"));

            PhotoWallComp opened = Assert.IsType<PhotoWallComp>(Assert.Single(SaveAndOpen().GetPage(0).ListItems));
            Assert.Equal(PhotoWallShowType.TypeExtend, opened.itemDataPhotoWall.ShowType);
            Assert.Equal(PhotoWallPlayMode.ClickPlay, opened.itemDataPhotoWall.PlayMode);
            Assert.Equal(2, opened.itemDataPhotoWall.ImgPathList.Count);
        }

        [Fact]
        public void APictureOfAPhotoWallDeletedByTheDeleteKeyStaysDeletedWhenTheDeckIsOpenedAgain()
        {
            const string Dlg = "Canvas/DlgSelectPhotoWall(Clone)/Panel/";
            string[] pictures = { Picture("a.png", 40), Picture("b.png", 30), Picture("c.png", 20) };
            StartedProgram.Input("click " + Insert + "Top/InsertImage/BtnMoreImage", "frames 2",
                "click Canvas/DlgMoreImage(Clone)/Items/BtnInsertImageListImageWall", "frames 3",
                "choose " + pictures[0], "choose " + pictures[1], "choose " + pictures[2], "click " + Dlg + "Bottom/BtnConfirm", "frames 10");
            PhotoWallComp wall = Assert.IsType<PhotoWallComp>(Assert.Single(Page.ListItems));
            Assert.Equal(3, wall.imageItemList.Count);

            // The second picture of the bar's strip selected, the bar given the keyboard, and Delete pressed.
            string bar = PathOf("PhotoWallBar(Clone)", "");
            StartedProgram.Input("click " + bar + "/DivItemImage/PanelItemImage/GroupItemImage/ItemImage(Clone)[1]", "frames 2");
            FocusControl.Instance.SetFocus(Player.Player.Find(bar).GetComponents<MonoBehaviour>().OfType<IFocusable>().First());
            StartedProgram.Input("key Delete", "frames 5");
            Assert.Equal(2, wall.imageItemList.Count);

            // The saved wall lists the two pictures left, by their resources as by their paths.
            PhotoWallComp opened = Assert.IsType<PhotoWallComp>(Assert.Single(SaveAndOpen().GetPage(0).ListItems));
            Assert.Equal(2, ((ItemDataPhotoWall)opened.itemDataPhotoWall).ResFiles.Count);
            Assert.Equal(2, opened.itemDataPhotoWall.ImgPathList.Count);
        }

        [Fact]
        public void APhotoWallPagedDownShowsItsFirstRowAgainWhenItsPicturesAreRemoved()
        {
            const string Dlg = "Canvas/DlgSelectPhotoWall(Clone)/Panel/";
            StartedProgram.Input("click " + Insert + "Top/InsertImage/BtnMoreImage", "frames 2",
                "click Canvas/DlgMoreImage(Clone)/Items/BtnInsertImageListImageWall", "frames 3");
            for (int i = 0; i < 9; i++)
            {
                StartedProgram.Input("choose " + Picture(i + ".png", 10 + i));
            }
            StartedProgram.Input("click " + Dlg + "Bottom/BtnConfirm", "frames 10");
            PhotoWallComp wall = Assert.IsType<PhotoWallComp>(Assert.Single(Page.ListItems));
            Assert.Equal(9, wall.itemDataPhotoWall.ImgPathList.Count);
            for (int i = 0; i < 200 && wall.imageItemList.Count < 9; i++)
            {
                StartedProgram.Input("frames 5");
            }

            // Two rows down (nine pictures and the add button fill three rows of four), then five pictures removed.
            string div = PathOf("PhotoWallBar(Clone)", "") + "/DivItemImage/";
            var group = (RectTransform)Player.Player.Find(div + "PanelItemImage/GroupItemImage").transform;
            foreach (float row in new[] { 100f, 200f })
            {
                // Each page down slides the grid over half a second.
                StartedProgram.Input("click " + div + "DivTurnPage/BtnDown");
                for (int i = 0; i < 200 && group.anchoredPosition.y != row; i++)
                {
                    StartedProgram.Input("frames 5");
                }
                StartedProgram.Input("frames 2");
            }
            Assert.Equal(200f, group.anchoredPosition.y);
            for (int i = 0; i < 5; i++)
            {
                string picture = div + "PanelItemImage/GroupItemImage/ItemImage(Clone)";
                StartedProgram.Input("point " + picture, "click " + picture + "/BtnClose", "frames 3");
            }
            // Fewer than five pictures page no more: the grid is back at its first row.
            Assert.Equal(4, wall.itemDataPhotoWall.ImgPathList.Count);
            Assert.Equal(0f, group.anchoredPosition.y);
        }

        [Fact]
        public void TheParagraphDialogOfATextKeepsItsSpacingWithinItsLimit()
        {
            const string Spacing = "Canvas/DlgParagraph(Clone)/Container/SetupPanel/Spacing/Options/Option0/InputField";
            StartedProgram.Input("click " + Insert + "Top/InsertText/BtnInsertText", "key Mouse0", "frames 5",
                "click " + Main + "ToggleMenuPanel/FormatToggle", "frames 3");
            StartedProgram.Input("click " + PathOf("Rowspacing", "BtnRowspacing"), "frames 3",
                "click Canvas/DlgLineSpacing(Clone)/Container/BtnPrefab(Clone)[4]", "frames 3");
            var field = Player.Player.Find(Spacing).GetComponent<UnityEngine.UI.InputField>();
            string before = field.text;

            // Past its greatest value (1584 pt) the spacing before the paragraph keeps its value; 12 pt is taken.
            StartedProgram.Input("type " + Spacing + " 2000", "key Return");
            Assert.Equal(before, field.text);
            StartedProgram.Input("type " + Spacing + " 12", "key Return");
            Assert.StartsWith("12", field.text);
            StartedProgram.Input("click Canvas/DlgParagraph(Clone)/Container/BottomBar/BtnOk", "frames 3");
            Assert.Null(Player.Player.Find("Canvas/DlgParagraph(Clone)"));
        }

        [Fact]
        public void ATableTakesTheStyleChosenInDlgFormStyle()
        {
            StartedProgram.Input("click " + Insert + "Top/InsertTable/BtnInsertTable", "frames 3",
                "click Canvas/DlgFormEdit(Clone)/Container/Content/ItemPrefab(Clone)[12]", "frames 3",
                "click " + Main + "ToggleMenuPanel/FormatToggle", "frames 3");
            var table = Assert.IsType<ItemFormComp>(Assert.Single(Page.ListItems));
            string before = table.Style.Id;

            // The second style under the pointer is previewed on the table; the click keeps it.
            StartedProgram.Input("click " + PathOf("FormStyleMenuBar(Clone)", "Container/TurnPage/BtnMore"), "frames 3");
            string style = "Canvas/DlgFormStyle(Clone)/Container/Scroll View/Viewport/Content/StylePrefab(Clone)[1]";
            StartedProgram.Input("point " + style, "click " + style, "frames 3");
            Assert.Equal("style_1", before);
            Assert.Equal("style_2", table.Style.Id);
            Assert.Null(Player.Player.Find("Canvas/DlgFormStyle(Clone)"));
        }

        /// <summary>A PNG of that name and width, 20 high, in the test's folder.</summary>
        private string Picture(string name, int width)
        {
            string png = Path.Combine(_folder, name);
            using (var bitmap = new System.Drawing.Bitmap(width, 20))
            {
                bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            }
            return png;
        }

        /// <summary>
        /// The deck saved by the title bar's save button as a .pptx in the test's folder, closed, and opened again
        /// from the file menu (the file dialogs answered by the Player's choose lines).
        /// </summary>
        private FileInstance SaveAndOpen()
        {
            string path = Path.Combine(_folder, "deck.pptx");
            FileInstance deck = FileManager.Instance.CurrentFile;
            StartedProgram.Input("choose " + path, "click " + Titlebar + "BtnMenuPanel/BtnSavePanel/BtnSave");
            StartedProgram.Until(() => deck.FilePath == path && !FileManager.Instance.GetFileIsDirty(deck));
            StartedProgram.Input("click " + Titlebar + "FilesPanel/FileTabList/FileTab(Clone)[" + FileManager.Instance.GetFileIndex(deck) + "]/Container/BtnCloseFile", "frames 5",
                "choose " + path, "click " + Main + "FileBtn", "click Canvas/Dlg3DPPTSetting(Clone)/container/BtnOpenFile", "frames 3");
            StartedProgram.Until(() => FileManager.Instance.CurrentFile == PPTFileRecord.Instance.GetFile(path) && !FileOpeningCache.Instance.Contains(path));
            return FileManager.Instance.CurrentFile;
        }
    }
}

/*
 * Inserts each kind of element through the Insert tab and its dialogs, then checks the current
 * page's last item and its data. New items are appended to the page, so the last item is the one
 * just made; counts taken before insertion show that exactly one was added. Tests that press on
 * the scene add a page of their own first, because a press on an earlier test's item would select
 * it instead. A table row is deleted by calling the program's FormOperation through reflection.
 * The table's copy entry is clicked by setting the mouse straight on PlayerLoopHost.
 */
using System;
using System.Linq;
using GalroRo;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.DynamicNumber;
using PriviZo.Form;
using PriviZo.ShapeComponent;
using PriviZo.WordCloud;
using Tests.FrameworkShell;
using UnityEngine;
using Xunit;

namespace Tests.EltaTix
{
    // The editor's elements, each inserted from its menu on the current page and formatted with its own dialog.
    [Collection("Program")]
    public class ElementTestsA
    {
        /// <summary>
        /// Path prefixes: the main window, and the Insert tab's panel with its Top and Second rows
        /// of buttons.
        /// </summary>
        private const string Main = "Canvas/DlgMain(Clone)/";
        private const string Insert = Main + "EditPanelMask/EditPanel/InsertMenuBar/InsertPanel/";

        [Fact]
        public void ATextIsInsertedAndGivenAWordArt()
        {
            // Sixty frames run before the page's item count is read as the baseline.
            StartedProgram.Input("frames 60");
            int before = Page().ListItems.Count;
            // Mouse0 places the armed text on the scene.
            StartedProgram.Input("click " + Main + "ToggleMenuPanel/InsertToggle", "click " + Insert + "Top/InsertText/BtnInsertText",
                "key Mouse0", "frames 5");
            // The text's data is taken from the last item, where the new item is appended.
            var text = (ItemDataText)Page().ListItems.Last().Data;
            Assert.Equal(before + 1, Page().ListItems.Count);
            // The new text has a TextObjectInfo component somewhere under its root object.
            Assert.NotNull(Page().ListItems.Last().Root.GetComponentInChildren<TextObjectInfo>());
            // The Format tab, which the new text's selection shows.
            StartedProgram.Input("click " + Main + "ToggleMenuPanel/FormatToggle", "frames 3");

            // The word-art list's More button opens DlgWordArt, and its first tile is the one the
            // assert expects to be Magma.
            StartedProgram.Input("click " + Main + "EditPanelMask/EditPanel/FormatMenuBar/TextFormatMenuBar(Clone)/WordArtMenuBar(Clone)/Top/WordArt/TurnPage/BtnMore",
                "frames 3", "click Canvas/DlgWordArt(Clone)/Container/Group/WordArtPrefab(Clone)", "frames 3");
            Assert.Equal(WordArtType.Magma, text.RichInfo.wordArtType);
        }

        [Fact]
        public void AShapeIsChosenInTheGeometryViewAndDrawnOnThePage()
        {
            // A new page of its own: a press on an earlier test's item would select it instead of drawing.
            StartedProgram.Input("frames 60", "click " + Main + "OptionPanel/Left/LeftContainer/PageViewList(Clone)/Bottom/BottomContainer/Btn_AddNewPage", "frames 5");
            int before = Page().ListItems.Count;
            // The rectangle tile "2_4" is chosen in the geometry view, and Mouse0 then draws it on
            // the scene.
            StartedProgram.Input("click " + Main + "ToggleMenuPanel/InsertToggle", "click " + Insert + "Top/InsertShape/BtnInsertShape", "frames 3",
                "click Canvas/DlgGeometryView(Clone)/Containter/Scroll View/Viewport/Content/PresetPart/rectangle/ItemGroup/2_4", "frames 3",
                "key Mouse0", "frames 5");

            Assert.Equal(before + 1, Page().ListItems.Count);
            var shape = Assert.IsType<ItemShape2D>(Page().ListItems.Last());
            var data = (ItemDataShape2D)shape.Data;
            Assert.Equal(ShapeBasicType.rectangle, data.CurrentShape);
            Assert.NotNull(shape.Root);
            // Choosing a tile closes the geometry view.
            Assert.Null(Player.Player.Find("Canvas/DlgGeometryView(Clone)"));
        }

        [Fact]
        public void ATableIsPickedTwoRowsByThreeColumns()
        {
            StartedProgram.Input("frames 60");
            int before = Page().ListItems.Count;
            // Tile [12] of the table grid is the one the asserts below expect to give 2 rows by 3
            // columns.
            StartedProgram.Input("click " + Main + "ToggleMenuPanel/InsertToggle", "click " + Insert + "Top/InsertTable/BtnInsertTable", "frames 3",
                "click Canvas/DlgFormEdit(Clone)/Container/Content/ItemPrefab(Clone)[12]", "frames 3");

            Assert.Equal(before + 1, Page().ListItems.Count);
            var table = (ItemDataForm)Page().ListItems.Last().Data;
            Assert.Equal(2, table.FormRowCount);
            Assert.Equal(3, table.FormColumnCount);
            // A pick in the table grid closes DlgFormEdit.
            Assert.Null(Player.Player.Find("Canvas/DlgFormEdit(Clone)"));
        }

        [Fact]
        public void ARowDeletedFromATableTakesItsTextHeightWithIt()
        {
            StartedProgram.Input("frames 60", "click " + Main + "OptionPanel/Left/LeftContainer/PageViewList(Clone)/Bottom/BottomContainer/Btn_AddNewPage", "frames 5");
            StartedProgram.Input("click " + Main + "ToggleMenuPanel/InsertToggle", "click " + Insert + "Top/InsertTable/BtnInsertTable", "frames 3",
                "click Canvas/DlgFormEdit(Clone)/Container/Content/ItemPrefab(Clone)[12]", "frames 3");
            var table = (ItemDataForm)Page().ListItems.Last().Data;

            // The new table's first cell is selected; its "delete row" menu item (MenuItemDeleteFormRow) runs this.
            object operation = Activator.CreateInstance(Type.GetType("EltaTix.FormOperation, Assembly-CSharp"), true);
            // DeleteRow takes no arguments and acts on the selected first cell of the table just
            // inserted.
            operation.GetType().GetMethod("DeleteRow").Invoke(operation, null);
            StartedProgram.Input("frames 3");

            // The row count, the row heights and the text height limits each go down to one entry.
            Assert.Equal(1, table.FormRowCount);
            Assert.Single(table.RowHeightList);
            Assert.Single(table.LimitHeightForStr);
        }

        [Fact]
        public void ATableOfTheInsertDialogKeepsItsRowsWithinTheLimit()
        {
            const string Dlg = "Canvas/DlgFormInsert(Clone)/Container/";
            StartedProgram.Input("frames 60");
            int before = Page().ListItems.Count;
            // The grid's Button opens DlgFormInsert, where 40 is typed into the row field and
            // Return ends the edit.
            StartedProgram.Input("click " + Main + "ToggleMenuPanel/InsertToggle", "click " + Insert + "Top/InsertTable/BtnInsertTable", "frames 3",
                "click Canvas/DlgFormEdit(Clone)/Container/Button", "frames 3",
                "type " + Dlg + "InputGroup/RowInputField 40", "key Return");
            // At most 25 rows: the row count typed past it is brought back to 25.
            Assert.Equal("25", Player.Player.Find(Dlg + "InputGroup/RowInputField").GetComponent<UnityEngine.UI.InputField>().text);
            // The column field's value is read before BtnUp so the expected count can be that
            // value plus one.
            int columns = int.Parse(Player.Player.Find(Dlg + "InputGroup/ColumnInputField").GetComponent<UnityEngine.UI.InputField>().text);
            // BtnUp raises the column count by one and BtnSure inserts the table.
            StartedProgram.Input("click " + Dlg + "InputGroup/ColumnInputField/BtnUp", "click " + Dlg + "BtnSure", "frames 3");

            Assert.Equal(before + 1, Page().ListItems.Count);
            var table = (ItemDataForm)Page().ListItems.Last().Data;
            // The table is built with the clamped 25 rows, not the 40 typed.
            Assert.Equal(25, table.FormRowCount);
            Assert.Equal(columns + 1, table.FormColumnCount);
        }

        [Fact]
        public void AWordCloudIsInsertedAndItsWordsEditedInItsTextDialog()
        {
            const string Dlg = "Canvas/DlgWordCloudEditText(Clone)/Container/Content/";
            StartedProgram.Input("frames 60");
            int before = Page().ListItems.Count;
            // The word cloud button is on the Second row; inserting opens the cloud's text dialog,
            // which the next steps type into.
            StartedProgram.Input("click " + Main + "ToggleMenuPanel/InsertToggle", "click " + Insert + "Second/WordCloud/InsertWordCloud", "frames 5");
            Assert.Equal(before + 1, Page().ListItems.Count);
            var cloud = (ItemDataWordCloud)Page().ListItems.Last().Data;
            // A new cloud is a sphere holding one word.
            Assert.Equal(WordCloudType.Sphere, cloud.Type);
            Assert.Single(cloud.Texts);

            // "Cloud" is typed into the first row's first column, and BtnApply writes the dialog's
            // rows to the cloud's data.
            StartedProgram.Input("type " + Dlg + "Form/Body/Viewport/Content/Row(Clone)/Column0/InputField Cloud", "key Return", "frames 3",
                "click " + Dlg + "Bottom/BtnApply", "frames 5");
            // The assert only needs an entry ending in "Cloud", not one equal to it.
            Assert.Contains(cloud.Texts, t => t.text.EndsWith("Cloud"));
        }

        [Fact]
        public void AWordCloudEditAfterAnUndoIsUndoneToTheListBeforeIt()
        {
            const string Dlg = "Canvas/DlgWordCloudEditText(Clone)/Container/Content/";
            // Row [1], the second row, is the blank one after the cloud's first word; new words
            // are typed there.
            const string Blank = Dlg + "Form/Body/Viewport/Content/Row(Clone)[1]/Column0/InputField ";
            StartedProgram.Input("frames 60", "click " + Main + "ToggleMenuPanel/InsertToggle", "click " + Insert + "Second/WordCloud/InsertWordCloud", "frames 5");
            var cloud = (ItemDataWordCloud)Page().ListItems.Last().Data;

            // A word added and undone, then another added and undone: the list goes back to its one first word.
            StartedProgram.Input("type " + Blank + "Alpha", "key Return", "frames 3", "click " + Dlg + "Title/BtnUndo", "frames 3",
                "type " + Blank + "Beta", "key Return", "frames 3", "click " + Dlg + "Title/BtnUndo", "frames 3",
                "click " + Dlg + "Bottom/BtnApply", "frames 5");
            // After both undos and the apply, the cloud holds a single word, neither of those
            // typed.
            Assert.Single(cloud.Texts);
            Assert.DoesNotContain(cloud.Texts, t => t.text == "Alpha" || t.text == "Beta");
        }

        [Fact]
        public void ADynamicNumberIsPickedFromItsEntryList()
        {
            StartedProgram.Input("frames 60");
            int before = Page().ListItems.Count;
            // The first entry of DlgDynamicNumber's list inserts the number that the asserts below
            // check.
            StartedProgram.Input("click " + Main + "ToggleMenuPanel/InsertToggle", "click " + Insert + "Second/InsertDynamicNumber/BtnInsertDynamicNumber", "frames 3",
                "click Canvas/DlgDynamicNumber(Clone)/Container/Content/Items/Prefab(Clone)", "frames 3");

            Assert.Equal(before + 1, Page().ListItems.Count);
            var number = (ItemDynamicNumberData)Page().ListItems.Last().Data;
            Assert.Equal(DynamicNumberType.CountDown_IMAX, number.numberData.type);
            // The start value is stored as the string "10".
            Assert.Equal("10", number.numberData.startValue);
            Assert.NotNull(Page().ListItems.Last().Root);
        }

        [Fact]
        public void TheRightClickMenuOpensOnAShapeAndClosesOnAPressElsewhere()
        {
            // A new page of its own: a press on an earlier test's item would select it instead of drawing.
            StartedProgram.Input("frames 60", "click " + Main + "OptionPanel/Left/LeftContainer/PageViewList(Clone)/Bottom/BottomContainer/Btn_AddNewPage", "frames 5");
            int before = Page().ListItems.Count;
            StartedProgram.Input("click " + Main + "ToggleMenuPanel/InsertToggle", "click " + Insert + "Top/InsertShape/BtnInsertShape", "frames 3",
                "click Canvas/DlgGeometryView(Clone)/Containter/Scroll View/Viewport/Content/PresetPart/rectangle/ItemGroup/2_4", "frames 3",
                "key Mouse0", "frames 5", "key Mouse1", "frames 3");
            Assert.Equal(before + 1, Page().ListItems.Count);

            // The shape's menu: copy, cut, paste, delete | format, ... ; a press elsewhere closes it.
            var menu = Player.Player.Find("Canvas/DlgContextMenu(Clone)").transform;
            // Only entries without a submenu are counted, and there must be eight of them.
            Assert.Equal(8, Enumerable.Range(0, menu.childCount).Count(i => menu.GetChild(i).name == "ContextMenuItemPrefabWithoutChildMenu(Clone)"));
            // A Mouse0 press away from the menu closes it.
            StartedProgram.Input("key Mouse0", "frames 3");
            Assert.Null(Player.Player.Find("Canvas/DlgContextMenu(Clone)"));
        }

        [Fact]
        public void TheTablesCopyEntryCopiesWhenClickedAndNotWhenThePointerPassesOverIt()
        {
            StartedProgram.Input("frames 60", "click " + Main + "OptionPanel/Left/LeftContainer/PageViewList(Clone)/Bottom/BottomContainer/Btn_AddNewPage", "frames 5");
            StartedProgram.Input("click " + Main + "ToggleMenuPanel/InsertToggle", "click " + Insert + "Top/InsertTable/BtnInsertTable", "frames 3",
                "click Canvas/DlgFormEdit(Clone)/Container/Content/ItemPrefab(Clone)[12]", "frames 3", "key Mouse1", "frames 3");
            // The clipboard is cleared first, so any content after the steps below can only come
            // from the copy entry.
            PriviZo.Clipboard.ClipboardManager.Instance.Clear();

            // The pointer over the table menu's first entry, copy; the entries lie on one another (the menu's view lays
            // nothing out), so copy is put on top.
            var copy = (RectTransform)Player.Player.Find("Canvas/DlgContextMenu(Clone)/ContextMenuItemPrefabWithoutChildMenu(Clone)").transform;
            // Moving copy to the last sibling draws it above the entries that lie on it, so the
            // pointer hits copy.
            copy.SetAsLastSibling();
            // The entry's centre is taken to world space and then to screen space; a null camera
            // fits a screen-space overlay canvas.
            Vector2 at = RectTransformUtility.WorldToScreenPoint(null, copy.TransformPoint(copy.rect.center));
            PlayerLoopHost.SetMousePosition(at.x, at.y);
            StartedProgram.Input("frames 3");
            // Hovering alone leaves the clipboard empty.
            Assert.True(PriviZo.Clipboard.ClipboardManager.Instance.IsClipboardEmpty());

            // A press on it, the table still selected (the scene's selection here takes a press over the UI for one on
            // the empty scene, and would drop it).
            global::BasicOperation.SelectionManager.Instance.SelectionEnabled = false;
            try
            {
                PlayerLoopHost.SetMouseButton(0, true);
                StartedProgram.Input("frames 1");
                PlayerLoopHost.SetMouseButton(0, false);
                StartedProgram.Input("frames 3");
            }
            finally
            {
                global::BasicOperation.SelectionManager.Instance.SelectionEnabled = true;
            }
            // The click copies the table and closes the menu.
            Assert.False(PriviZo.Clipboard.ClipboardManager.Instance.IsClipboardEmpty());
            Assert.Null(Player.Player.Find("Canvas/DlgContextMenu(Clone)"));
        }

        private static PriviZo.PPTPage.PageInstance Page()
        {
            // This is the shown page of the current file, read fresh on each call.
            return FileManager.Instance.CurrentFile.CurrentPage;
        }
    }
}

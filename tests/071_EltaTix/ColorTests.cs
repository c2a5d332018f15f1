using System.Linq;
using GalroRo;
using PriviZo.ShapeComponent;
using SVGImporter.Data;
using Tests.FrameworkShell;
using UnityEngine;
using Xunit;

namespace Tests.EltaTix
{
    // A 2D shape formatted from its format bar's colour dialog (DlgColorEdit) and the outline panels beside it.
    [Collection("Program")]
    public class ColorTests
    {
        private const string Main = "Canvas/DlgMain(Clone)/";
        private const string Bar = Main + "EditPanelMask/EditPanel/FormatMenuBar/ShapeMenuBar(Clone)/Fill/";
        private const string Dlg = "Canvas/DlgColorEdit(Clone)/CommonColor/";

        [Fact]
        public void AShapesFillIsAColourOfTheDialog()
        {
            ItemShape2D shape = NewShape();
            StartedProgram.Input("click " + Bar + "Btn_FillMore", "frames 3", "click " + Dlg + "GroupColor/Black", "frames 3");

            Assert.Equal(Color.black, Synced(shape).FillData.SvgColor.color);
            Assert.Null(Player.Player.Find("Canvas/DlgColorEdit(Clone)"));
        }

        [Fact]
        public void AShapesOutlineTakesADashTypeOfTheOutlinePanel()
        {
            ItemShape2D shape = NewShape();
            // The dash-type entry opens its panel (DlgLineType) when pointed at; its fourth entry is dash type 3.
            StartedProgram.Input("click " + Bar + "Btn_OutlineMore", "frames 3", "point " + Dlg + "MiddleAnchor/ColorItemPrefab(Clone)", "frames 3",
                "click Canvas/DlgLineType(Clone)/Container/ItemPrefab(Clone)[3]", "frames 3");

            Assert.Equal(DashedLineType.dash, Synced(shape).LineData.DashedType);
            Assert.Null(Player.Player.Find("Canvas/DlgLineType(Clone)"));
            Assert.Null(Player.Player.Find("Canvas/DlgColorEdit(Clone)"));
        }

        // The shape's data as the page's sync on saving leaves it.
        private static ItemDataShape2D Synced(ItemShape2D shape)
        {
            FileManager.Instance.CurrentFile.CurrentPage.SyncData();
            return shape.ItemDataShape2D;
        }

        // A rectangle drawn on a new page from the geometry view, chosen, with the Format tab (its shape bar) shown.
        private static ItemShape2D NewShape()
        {
            StartedProgram.Input("frames 60", "click " + Main + "OptionPanel/Left/LeftContainer/PageViewList(Clone)/Bottom/BottomContainer/Btn_AddNewPage", "frames 5",
                "click " + Main + "ToggleMenuPanel/InsertToggle", "click " + Main + "EditPanelMask/EditPanel/InsertMenuBar/InsertPanel/Top/InsertShape/BtnInsertShape", "frames 3",
                "click Canvas/DlgGeometryView(Clone)/Containter/Scroll View/Viewport/Content/PresetPart/rectangle/ItemGroup/2_4", "frames 3",
                "key Mouse0", "frames 5", "click " + Main + "ToggleMenuPanel/FormatToggle", "frames 3");
            return Assert.IsType<ItemShape2D>(FileManager.Instance.CurrentFile.CurrentPage.ListItems.Last());
        }
    }
}

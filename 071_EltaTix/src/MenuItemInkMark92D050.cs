/*
 * One colour swatch in the ink-mark colour submenu. Create builds the row from a shared prefab and
 * sets this swatch's sprite. It shows the Select mark only when the painter's current brush colour
 * string matches this class name's suffix. DoClick then switches PainterManager to the
 * Color_92D050 brush. MenuItemInkMarkColor creates this item as a child when its submenu is
 * entered.
 */
using SylaTec;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    internal class MenuItemInkMark92D050 : MenuItem
    {
        protected Image Select = null;
        public override GameObject Create()
        {
            base.Create();

            // The prefab is looked up by the parent item's class name, so renaming
            // MenuItemInkMarkColor changes which asset every swatch loads.
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), typeof(MenuItemInkMarkColor).Name);
            if (obj != null)
            {
                BG = obj.transform.Find("BG").GetComponent<Image>();

                Select = obj.transform.Find("Select").GetComponent<Image>();
                if (Select != null)
                {
                    Select.gameObject.SetActive(false);

                    string brushColorString = PainterManager.Instance.GetBrushColorString(PainterManager.Instance.CurrentBrushColorType);
                    if (!string.IsNullOrEmpty(brushColorString))
                    {
                        string name = GetType().Name;
                        // Strips the 15-character prefix from the runtime type name:
                        // "MenuItemInkMark92D050" gives "92D050", which must equal
                        // GetBrushColorString's result for the mark to show.
                        string rightName = name.Substring("MenuItemInkMark".Length);

                        if (brushColorString == rightName)
                        {
                            Select.gameObject.SetActive(true);
                        }
                    }
                }

                Icon = obj.transform.Find("ColorIcon").GetComponent<Image>();
                if (Icon != null)
                {
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_Ink_Mark_92D050");
                }
            }
            else
            {
                LogHelper.Log(string.Format("MenuItem Create fail {0}", GetType()));
            }
            return obj;
        }

        protected override void DoDown()
        {
            base.DoDown();
        }

        protected override void DoClick()
        {
            base.DoClick();

            PainterManager.Instance.SetBrushColor(BrushColorType.Color_92D050);   
        }
    }
}

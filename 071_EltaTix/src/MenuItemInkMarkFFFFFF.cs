/*
 * One colour swatch in the ink-mark colour submenu. Create loads the shared swatch prefab and
 * hides the Select mark. It shows the mark only when the current brush colour string equals this
 * class name's suffix, then loads the FFFFFF sprite into ColorIcon. DoClick sets PainterManager's
 * brush to Color_FFFFFF. This is the first of twelve swatches added by MenuItemInkMarkColor.
 */
using SylaTec;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    internal class MenuItemInkMarkFFFFFF : MenuItem
    {
        protected Image Select = null;
        public override GameObject Create()
        {
            base.Create();

            // Every swatch loads the same prefab, named by the MenuItemInkMarkColor type, and
            // differs only in sprite and brush colour.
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
                        // "MenuItemInkMarkFFFFFF" becomes "FFFFFF"; because the runtime type is
                        // used, a subclass would compare its own suffix instead.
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
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_Ink_Mark_FFFFFF");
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

            PainterManager.Instance.SetBrushColor(BrushColorType.Color_FFFFFF);
        }
    }
}

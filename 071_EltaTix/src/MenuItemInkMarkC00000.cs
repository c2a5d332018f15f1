/*
 * One colour swatch in the ink-mark colour submenu. Create loads the shared swatch prefab, hides
 * the Select mark and turns it back on only if the current brush colour string equals this class
 * name's suffix. It then assigns the C00000 sprite. DoClick sets PainterManager's brush to
 * Color_C00000. MenuItemInkMarkColor constructs this item when filling its child list.
 */
using SylaTec;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    internal class MenuItemInkMarkC00000 : MenuItem
    {
        protected Image Select = null;
        public override GameObject Create()
        {
            base.Create();

            // Loads the prefab named after MenuItemInkMarkColor, not after this class, so every
            // swatch shares the parent's asset name.
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), typeof(MenuItemInkMarkColor).Name);
            if (obj != null)
            {
                BG = obj.transform.Find("BG").GetComponent<Image>();

                Select = obj.transform.Find("Select").GetComponent<Image>();
                if (Select != null)
                {
                    // Cleared first, so the mark is visible only when the brush string is
                    // non-empty and matches this class's suffix.
                    Select.gameObject.SetActive(false);

                    string brushColorString = PainterManager.Instance.GetBrushColorString(PainterManager.Instance.CurrentBrushColorType);
                    if (!string.IsNullOrEmpty(brushColorString))
                    {
                        string name = GetType().Name;
                        // For this type the suffix is "C00000": 15 characters of "MenuItemInkMark"
                        // are dropped from "MenuItemInkMarkC00000", and the mark appears only on
                        // an exact, case-sensitive match.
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
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_Ink_Mark_C00000");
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

            PainterManager.Instance.SetBrushColor(BrushColorType.Color_C00000);
        }
    }
}

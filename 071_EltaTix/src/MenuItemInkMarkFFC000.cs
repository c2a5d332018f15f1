/*
 * One colour swatch in the ink-mark colour submenu. Create loads the shared swatch prefab and
 * hides the Select mark. It shows the mark again only if the current brush colour string equals
 * this class name's suffix, and gives ColorIcon the FFC000 sprite. DoClick sets the painter's
 * brush to Color_FFC000. The item is created by MenuItemInkMarkColor when its submenu is first
 * entered.
 */
using SylaTec;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    internal class MenuItemInkMarkFFC000 : MenuItem
    {
        protected Image Select = null;
        public override GameObject Create()
        {
            base.Create();

            // The prefab name is taken from typeof(MenuItemInkMarkColor).Name, so it tracks that
            // class name rather than this one.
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
                        // Substring drops the 15-character "MenuItemInkMark" prefix, giving
                        // "FFC000"; selection depends on GetBrushColorString returning exactly
                        // that text.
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
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_Ink_Mark_FFC000");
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

            PainterManager.Instance.SetBrushColor(BrushColorType.Color_FFC000);
        }
    }
}

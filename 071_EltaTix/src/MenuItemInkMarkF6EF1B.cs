/*
 * One colour swatch in the ink-mark colour submenu. Create instantiates the shared swatch prefab
 * and resets its Select mark. It re-enables the mark when the active brush colour string equals
 * this class name's suffix, then loads the F6EF1B sprite into ColorIcon. Clicking sets the brush
 * colour to Color_F6EF1B. MenuItemInkMarkColor adds this item when its child list is empty.
 */
using SylaTec;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    internal class MenuItemInkMarkF6EF1B : MenuItem
    {
        protected Image Select = null;
        public override GameObject Create()
        {
            base.Create();

            // Asks for the prefab called "MenuItemInkMarkColor" via typeof, so the asset name
            // follows the parent class name.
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
                        // Here the suffix is "F6EF1B"; an empty brush string skips the comparison
                        // entirely and leaves the mark hidden.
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
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_Ink_Mark_F6EF1B");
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

            PainterManager.Instance.SetBrushColor(BrushColorType.Color_F6EF1B);
        }
    }
}

/*
 * One colour swatch in the ink-mark colour submenu. Create loads the shared swatch prefab and
 * finds its BG, Select and ColorIcon children. It marks the swatch as selected only when the
 * current brush colour string matches this class name's suffix, and sets the EA3744 sprite.
 * DoClick applies Color_EA3744 through PainterManager. The parent MenuItemInkMarkColor builds this
 * item on entry.
 */
using SylaTec;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    internal class MenuItemInkMarkEA3744 : MenuItem
    {
        protected Image Select = null;
        public override GameObject Create()
        {
            base.Create();

            // Uses the parent's class name as the prefab name; the per-colour difference comes
            // only from the sprite and the click handler.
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
                        // "MenuItemInkMarkEA3744" minus its first 15 characters is "EA3744", the
                        // string compared against the brush colour string below.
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
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "MenuItem_Ink_Mark_EA3744");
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

            PainterManager.Instance.SetBrushColor(BrushColorType.Color_EA3744);
        }
    }
}

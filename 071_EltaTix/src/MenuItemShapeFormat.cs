namespace EltaTix
{
    using System.IO;
    using UnityEngine;
    using UnityEngine.UI;
    using SylaTec;
    class MenuItemShapeFormat : MenuItem
    {
        /// <summary>
        /// Builds this item's row from the shared ContextMenuItemPrefabWithoutChildMenu template in
        /// contextmenuitem.ab, fills in localized text and picks the icon by IsActive. If the
        /// bundle load gives null, the failure is logged and null is returned, which
        /// DlgContextMenu.CreateMenu then logs and skips.
        /// </summary>
        public override GameObject Create()
        {
            base.Create();

            // The result goes into the inherited obj field, which this method also returns.
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");

            if (obj != null)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                {
                    // The label comes from the localization ID, and the shortcut text is emptied
                    // below because this item shows no key.
                    Name.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_SETTINGSHAPE");
                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:MenuItemShapeFormat ,func:Create() ,error:修改文本失败 obj中的Name为null  ##", LogHelper.LogType.Info);
                }
                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (ShortCutKey != null)
                {
                    ShortCutKey.text = string.Empty;
                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:MenuItemShapeFormat ,func:Create() ,error:修改文本失败 obj中的ShortCutKey为null  ##", LogHelper.LogType.Info);
                }

                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (Icon == null)
                {
                    LogHelper.Log("##  Cs:MenuItemShapeFormat ,func:Create() ,error:获取背景 obj中的Icon为null  ##", LogHelper.LogType.Info);
                }
                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (BG == null)
                {
                    LogHelper.Log("##  Cs:MenuItemShapeFormat ,func:Create() ,error:获取背景 obj中的BG为null  ##", LogHelper.LogType.Info);
                }
                // An inactive item gets the "_dis" icon, and both texts are wrapped in a rich-text
                // color tag, so "X" becomes "<color=#BEBEBEFF>X</color>".
                if (!IsActive)
                {
                    if (Name != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_ShapeFormat_dis");
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                        ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
                    }
                }
                else
                {
                    // An active item gets the "_nor" icon and keeps its text unchanged.
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_ShapeFormat_nor");
                }
            }
            else if (obj == null)
            {
                LogHelper.Log("##  Cs:MenuItemShapeFormat ,func:Create() ,error: obj为null  ##", LogHelper.LogType.Info);
            }
            return obj;
        }
        protected override void DoDown()
        {
            base.DoDown();
        }

        /// <summary>
        /// Does nothing beyond the base call unless DlgMain already exists. Otherwise it switches
        /// the main menu bar to FormatMenuBar and opens its ShapeMenuBar child. The as-cast gives
        /// null, and so shows nothing, if the switch returns another type.
        /// </summary>
        protected override void DoClick()
        {
            base.DoClick();
            var dlgMain = UIManager.Instance.GetExistDlg<DlgMain>();
            if (dlgMain != null)
            {
                var pMenuBar = dlgMain.OnSwitchToMenuBar(typeof(FormatMenuBar)) as FormatMenuBar;
                if (pMenuBar != null)
                {
                    pMenuBar.ShowChildMenuBar<ShapeMenuBar>();
                }
            }
        }
    }
}

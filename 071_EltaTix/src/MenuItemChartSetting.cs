/*
 * Builds the context-menu entry for chart settings and handles its click. Create loads the shared
 * menu-item prefab from an asset bundle under StreamingAssets. It binds the Name, ShortCutKey,
 * Icon and BG widgets by child path, sets a localized label, and picks the normal or inactive icon
 * from IsActive, so IsActive has to be set before Create runs. On click it can open the chart edit
 * panel in the main dialog's right container and switch the format menu bar to its chart sub-bar,
 * each only when the module manager reports that UI item as active.
 */
using System.IO;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    class MenuItemChartSetting : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();
            // obj stays null when the bundle or prefab cannot be loaded; every widget lookup below
            // depends on it, so in that case Create only logs and returns null.
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
            if (null != obj)
            {
                // These child paths are fixed by the prefab's layout, so the same names must exist
                // under Container in the bundled prefab.
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (null != Name)
                {
                    Name.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("ContextMenu_ChartSettings");
                }
                else if (null == Name)
                {
                    LogHelper.Log("##  Cs:MenuItemShapeFormat ,func:Create() ,error:修改文本失败 obj中的Name为null  ##", LogHelper.LogType.Error);
                }
                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (null != ShortCutKey)
                {
                    // This entry shows no keyboard shortcut, so the shortcut text is cleared.
                    ShortCutKey.text = string.Empty;
                }
                else if (null == ShortCutKey)
                {
                    LogHelper.Log("##  Cs:MenuItemChartSetting ,func:Create() ,error:修改文本失败 obj中的ShortCutKey为null  ##", LogHelper.LogType.Error);
                }
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (null == Icon)
                {
                    LogHelper.Log("##  Cs:MenuItemChartSetting ,func:Create() ,error:获取背景 obj中的Icon为null  ##", LogHelper.LogType.Error);
                }

                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (null == BG)
                {
                    LogHelper.Log("##  Cs:MenuItemChartSetting ,func:Create() ,error:获取背景 obj中的BG为null  ##", LogHelper.LogType.Error);
                }

                // Inactive items get the inactive sprite and have both texts wrapped in a
                // rich-text color tag. Active items only get the normal sprite and keep their
                // plain text.
                if (!IsActive)
                {
                    if (null != Name)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_ShapeFormat_dis");
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                        ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
                    }
                }
                else
                {

                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_ShapeFormat_nor");
                }
            }
            else if (null == obj)
            {
                LogHelper.Log("##  Cs:MenuItemChartSetting ,func:Create() ,error: obj为null  ##", LogHelper.LogType.Error);
            }

            return obj;
        }

        /// <summary>
        /// 鼠标按下时
        /// </summary>
        protected override void DoDown()
        {
            base.DoDown();
        }

        /// <summary>
        /// 鼠标点击时
        /// </summary>
        protected override void DoClick()
        {
            base.DoClick();
            DlgMain mainPanel = UIManager.Instance.GetExistDlg<DlgMain>();
            // The two module checks are independent, so one click can open the edit panel, switch
            // the menu bar, do both or do neither.
            if (ModuleUIManager.Instance.IsItemActive(nameof(UIChartEdit)))
            {
                UIChartEdit editPanel = UIManager.Instance.Open<UIChartEdit>();
                // The panel returned by Open is placed in the main dialog's right-hand container.
                mainPanel.ShowInRightContainer(editPanel);
            }
            if (ModuleUIManager.Instance.IsItemActive(nameof(ChartMenuBar)))
            {
                if (mainPanel != null)
                {
                    // The result is cast with as, so if the switch returns a bar that is not a
                    // FormatMenuBar, menu is null and the chart sub-bar is not shown.
                    var menu = mainPanel.OnSwitchToMenuBar(typeof(FormatMenuBar)) as FormatMenuBar;
                    if (null != menu)
                    {
                        menu.ShowChildMenuBar<ChartMenuBar>();
                    }
                }
            }
        }
    }
}

/*
 * Builds a context-menu entry that opens the display-template dialog. Create loads the shared
 * menu-item prefab from the asset bundle and fills in its label. It clears the shortcut text and
 * picks the normal or disabled icon from IsActive, which only the bool constructor sets. A click
 * opens the dialog and shifts the main bottom panel by the dialog's width, or brings an already
 * open dialog to the front. In both cases it then closes the context menu and sends a statistic
 * event.
 */
using UnityEngine.UI;
using UnityEngine;
using System.IO;
using SylaTec;

using PriviZo.Statistic;
namespace EltaTix
{
    class MenuItemDisplayTemplate : MenuItem
    {
        public MenuItemDisplayTemplate() : base()
        {
        }
        /// <summary>
        /// IsActive set here decides in Create whether the item gets the disabled sprite and
        /// colour-tagged text or the normal sprite.
        /// </summary>
        public MenuItemDisplayTemplate(bool isactive)
        {
            IsActive = isactive;
        }

        public override GameObject Create()
        {
            // Base setup runs before obj is replaced by the freshly loaded prefab instance. The
            // method returns that instance, or null when loading failed.
            base.Create();
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
            if (obj != null)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                {
                    Name.text = "设置PPT展板";
                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:MenuItemPaste ,func:Create() ,error:修改文本失败 obj中的Name为null  ##");
                }

                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (ShortCutKey != null)
                {
                    // The shortcut column is shown empty for this item.
                    ShortCutKey.text = string.Empty;
                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:MenuItemPaste ,func:Create() ,error:修改文本失败 obj中的ShortCutKey为null  ##");
                }

                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (Icon == null)
                {
                    LogHelper.Log("##  Cs:MenuItemPaste ,func:Create() ,error:获取背景 obj中的Icon为null  ##");
                }

                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (BG == null)
                {
                    LogHelper.Log("##  Cs:MenuItemPaste ,func:Create() ,error:获取背景 obj中的BG为null  ##");
                }

                // Inactive items get the disabled sprite, and each label is wrapped in a Unity
                // rich-text color tag, so a label X becomes <color=#BEBEBEFF>X</color>. Active
                // items keep plain text and get the normal sprite.
                if (IsActive == false)
                {
                    if (Name != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItem_ChangeDisplayTemplate_dis");
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                        ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
                    }
                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItem_ChangeDisplayTemplate_nor");
                }

            }
            else if (obj == null)
            {
                LogHelper.Log("##  Cs:MenuItemPaste ,func:Create() ,error: obj为null  ##");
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
            // An already open instance is looked up first, so a click while the dialog is open
            // reuses it instead of calling Open again.
            DlgDisplayTemplate ddisplaydlg = UIManager.Instance.GetExistDlg<DlgDisplayTemplate>();
            if (ddisplaydlg == null)
            {
                DlgDisplayTemplate dlg = UIManager.Instance.Open<DlgDisplayTemplate>();
                if (dlg != null)
                {
                    RectTransform dlgRect = dlg.GetComponent<RectTransform>();
                    if (dlgRect != null)
                    {
                        DlgMain dmain = UIManager.Instance.GetExistDlg<DlgMain>();
                        DlgBackgroundChange dbackgroundChange = UIManager.Instance.GetExistDlg<DlgBackgroundChange>();
                        if (dmain != null)
                        {
                            // The bottom panel is offset by the new dialog's width only when the
                            // background-change dialog is not open. When it is open, the panel is
                            // left as it is.
                            if (dbackgroundChange == null)
                            {
                                // 模版编辑打开先把操作栏收起 
                                dmain.SetBottomPanelOffset(dlgRect.sizeDelta.x, 0);
                            }
                        }
                        else
                        {
                            Debug.LogError(" ## Uni Class :MenuItemDisplayTemplate ## func : OnClick; info : DlgMain is not found !  ");
                        }
                    }
                    else
                    {
                        Debug.LogError(" ## Uni Class :MenuItemDisplayTemplate ## func : OnClick; info : RectTransform is not found ! ");
                    }
                }
                else
                {
                    Debug.LogError("## Uni Class :MenuItemDisplayTemplate ## func : OnClick; info : DlgDisplayTemplate is not found !");
                }
            }
            else
            {
                // Moving the dialog to the last sibling makes Unity draw it above its siblings,
                // which brings the open dialog to the front.
                ddisplaydlg.transform.SetAsLastSibling();
            }
            // The context menu is closed on every path, including when the dialog failed to open.
            UIManager.Instance.Close<DlgContextMenu>();
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ThumbnailsBar_PasteSlide]);
        }
    }
}

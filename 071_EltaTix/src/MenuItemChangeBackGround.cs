/*
 * Adds a context-menu entry that opens the page-background dialog. Create loads a shared menu-item
 * prefab from an asset bundle under streaming assets. It finds the label, shortcut, icon and
 * background children by path, sets a localized label and an empty shortcut, and picks an enabled
 * or disabled icon sprite from the same bundle according to IsActive. DoClick either opens a new
 * DlgBackgroundChange and widens the main dialog's bottom-panel offset by the new dialog's width,
 * or brings an existing one to the front. It then records a statistics event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using MultiLanguage;

namespace EltaTix
{
    class MenuItemChangeBackGround : MenuItem
    {
        public override GameObject Create()
        {
            // The base Create runs first, but its return value is not used; obj is then replaced
            // by the prefab loaded below.
            base.Create();
            // The bundle path is built from Application.streamingAssetsPath, and the prefab name
            // selects the menu-item variant that has no child menu.
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"),
                     "ContextMenuItemPrefabWithoutChildMenu");

            if (obj != null)
            {
                // These lookups depend on the prefab hierarchy having Container/Name,
                // Container/ShortCutKey, Container/Icon and BG; renaming those children in the
                // prefab changes what is found here.
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                {
                    // The label comes from the language manager by string ID, so the displayed
                    // text follows the current language when Create runs.
                    Name.text = MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_MODIFYPAGEBACKGROUND");

                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:MenuItemChangeBackGround ,func:Create() ,error:修改文本失败 obj中的Name为null  ##");
                }

                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (ShortCutKey != null)
                {
                    // This item shows no shortcut, so the text is blank; in the disabled branch
                    // the blank string is still wrapped in a color tag.
                    ShortCutKey.text = string.Empty;
                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:MenuItemChangeBackGround ,func:Create() ,error:修改文本失败 obj中的ShortCutKey为null  ##");
                }
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (Icon == null)
                {
                    LogHelper.Log("##  Cs:MenuItemChangeBackGround ,func:Create() ,error:获取背景 obj中的Icon为null  ##");
                }

                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (BG == null)
                {
                    LogHelper.Log("##  Cs:MenuItemChangeBackGround ,func:Create() ,error:获取背景 obj中的BG为null  ##");
                }
                // IsActive is read here, after the children are found, so it must already be set
                // when Create is called.
                if (!IsActive)
                {
                    if (Name != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_ChangeBackGround_dis");
                        // The wrap is applied to the already localized text, so the color tag
                        // surrounds the final label string.
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                        ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
                    }
                }
                else
                {
                    // The active state uses the "_nor" sprite, where the inactive branch uses
                    // "_dis".
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_ChangeBackGround_nor");
                }
            }
            else if (obj == null)
            {
                LogHelper.Log("##  Cs:MenuItemChangeBackGround ,func:Create() ,error: obj为null  ##");
            }
            // obj is returned as loaded, which is null when the bundle load fails, so callers
            // receive null in that case.
            return obj;
        }

        protected override void DoDown()
        {
            base.DoDown();
        }

        protected override void DoClick()
        {
            base.DoClick();

            // Looking up an already open dialog first means repeated clicks reuse one
            // DlgBackgroundChange instead of opening another.
            DlgBackgroundChange dlgChangeBg = UIManager.Instance.GetExistDlg<DlgBackgroundChange>();
            if (dlgChangeBg == null)
            {
                DlgBackgroundChange dlgNew = UIManager.Instance.Open<DlgBackgroundChange>();
                if (null != dlgNew)
                {
                    RectTransform rectNew = dlgNew.GetComponent<RectTransform>();
                    if (null != rectNew)
                    {
                        DlgMain dlgMain = UIManager.Instance.GetExistDlg<DlgMain>();
                        DlgDisplayTemplate dlgDis = UIManager.Instance.GetExistDlg<DlgDisplayTemplate>();
                        if (null != dlgMain)
                        {
                            if (null == dlgDis)
                            {
                                // The bottom panel is shifted by the new dialog's sizeDelta.x only
                                // when DlgDisplayTemplate is not open; for example, a sizeDelta.x
                                // of 320 passes 320 as the offset.
                                dlgMain.SetBottomPanelOffset(rectNew.sizeDelta.x);
                            }
                        }
                        else
                        {
                            Debug.LogError(" ## Uni Output ## cls: MenuItemChangeBackGround func; OnClick info: Dlg main not found ! ");
                        }
                    }
                    else
                    {
                        Debug.LogError(" ## Uni Output ## cls: MenuItemChangeBackGround func; OnClick info: Dlg change bg rectTransform not found ! ");
                    }

                }
                else
                {
                    Debug.LogError(" ## Uni Output ## cls: MenuItemChangeBackGround func; OnClick info: Dlg change bg not found ! ");
                }
            }
            else
            {
                // SetAsLastSibling moves the existing dialog to the end of its parent's children,
                // which Unity UI draws last, so it appears on top.
                dlgChangeBg.transform.SetAsLastSibling();

            }
            #region 数据统计
            // The event is sent on every click, whether the dialog was newly opened, reused, or
            // could not be opened.
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Background_Change]);
            #endregion
        }
    }
}

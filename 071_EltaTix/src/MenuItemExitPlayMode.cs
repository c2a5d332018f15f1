/*
 * Holds three context-menu entries used during playback: leaving play mode, going to the next page
 * and going to the previous page. Each Create loads the same menu-item prefab from the asset
 * bundle and sets a localized label through MultiLanguageManager. It then finds the Name, Icon and
 * BG children and picks the normal or disabled sprite from IsActive, dimming the label when
 * inactive. The exit click moves the PPT state machine to Edit, and the page clicks call
 * PlayControl. The exit item always records a statistic, while the page items record one only
 * during a recording.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using SylaTec;
using PriviZo.Statistic;
using GalroRo;

namespace EltaTix
{
    class MenuItemExitPlayMode : MenuItem
    {
        public MenuItemExitPlayMode() : base()
        {
        }

        /// <summary>
        /// Returns the loaded prefab, or null after logging when the bundle load fails. All child
        /// lookups happen only on a non-null obj.
        /// </summary>
        public override GameObject Create()
        {
            base.Create();
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");

            if (obj != null)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                {
                    // The label comes from the language table by ID, so the shown text follows the
                    // current language.
                    Name.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_EXITPLAY");
                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:MenuItemPrefabWithoutChildMenu ,func:Create() ,error:修改文本失败 obj中的Name为null  ##");
                }
                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (ShortCutKey != null)
                {
                    // The shortcut column shows the fixed text ESC, which is dimmed along with the
                    // label when the item is inactive.
                    ShortCutKey.text = "ESC";
                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:MenuItemPrefabWithoutChildMenu ,func:Create() ,error:修改文本失败 obj中的ShortCutKey为null  ##");
                }

                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (Icon == null)
                {
                    LogHelper.Log("##  Cs:MenuItemPrefabWithoutChildMenu ,func:Create() ,error:获取背景 obj中的Icon为null  ##");
                }

                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (BG == null)
                {
                    LogHelper.Log("##  Cs:MenuItemPrefabWithoutChildMenu ,func:Create() ,error:获取背景 obj中的BG为null  ##");
                }

                // When the item is inactive, the label, icon and shortcut are each changed only if
                // their lookup succeeded. A missing child skips that part without stopping the
                // rest.
                if (IsActive == false)
                {
                    if (Name != null)
                    {
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                    }
                    if (Icon != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_EndPlayPPT_dis");
                    }
                    if (ShortCutKey != null)
                    {
                        ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
                    }
                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_EndPlayPPT_nor");
                }

            }
            else if (obj == null)
            {
                LogHelper.Log("##  Cs:MenuItemPrefabWithoutChildMenu ,func:Create() ,error: obj为null  ##");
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
            // Switches the PPT state machine to the Edit state. The statistic below is sent after
            // the switch.
            SylaTec.PPTStateManager.Instance.Transite(FSMStateEnum.Edit);

            // The payload marks the exit as coming from the right-click menu and as midway. It is
            // sent with the Play_Exit event id looked up in statisticData.
            var data = new System.Collections.Generic.Dictionary<string, string>
            {
                { "operate", "Rightclick_menu" },
                { "type", "midway"}
            };
            StatisticManager.Instance.StatisticEventMap(
                StatisticEventImpl.Instance.statisticData[StatisticEventType.Play_Exit],
                data);
        }
    }

    class MenuItemPlayNextPage : MenuItem
    {
        /// <summary>
        /// Builds the next-page entry like the exit entry but sets no shortcut text, since
        /// ShortCutKey is not looked up in this method.
        /// </summary>
        public override GameObject Create()
        {
            base.Create();
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");

            if (obj != null)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                {
                    Name.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_NEXTPAGE");
                }
                else
                {
                    LogHelper.Log("##  Cs:MenuItemPrefabWithoutChildMenu ,func:Create() ,error:修改文本失败 obj中的Name为null  ##");
                }

                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (Icon == null)
                {
                    LogHelper.Log("##  Cs:MenuItemPrefabWithoutChildMenu ,func:Create() ,error:获取背景 obj中的Icon为null  ##");
                }

                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (BG == null)
                {
                    LogHelper.Log("##  Cs:MenuItemPrefabWithoutChildMenu ,func:Create() ,error:获取背景 obj中的BG为null  ##");
                }

                if (IsActive == false)
                {
                    if (Name != null)
                    {
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                    }
                    if (Icon != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_SwitchNextPage_dis");
                    }
                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_SwitchNextPage_nor");
                }

            }
            else if (obj == null)
            {
                LogHelper.Log("##  Cs:MenuItemPrefabWithoutChildMenu ,func:Create() ,error: obj为null  ##");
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

            // When ScreenEffectControl reports IsBlackBackShow, the effect is stopped immediately
            // before SwitchNextPage runs.
            if (ScreenEffectControl.Instance.IsBlackBackShow)
                PresenterViewController.StopScreenEffectImmediate();
            PlayControl.Instance.SwitchNextPage();

            // The recording statistic is sent only while RecorderUtility reports a recording in
            // progress. Otherwise the click sends no event.
            if (RecorderUtility.IsRecording())
            {
                StatisticEventImpl.Instance.SendStatisticEvent(StatisticEventType.VideoRecord_Recording_RightKeyMenu_NextPage);
            }
        }
    }

    class MenuItemPlayPreviousPage : MenuItem
    {
        /// <summary>
        /// Unlike the two entries above, this Create logs nothing when the Name, Icon or BG lookups
        /// fail. It null-checks only Name and Icon before using them, in both the active and
        /// inactive branches.
        /// </summary>
        public override GameObject Create()
        {
            base.Create();
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");

            if (obj != null)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                {
                    Name.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_PREVIOUSPAGE");
                }
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();

                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (IsActive == false)
                {
                    if (Name != null)
                    {
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                    }
                    if (Icon != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_SwitchLastPage_dis");
                    }
                }
                else
                {
                    if (Icon != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_SwitchLastPage_nor");
                    }
                }
            }
            else if (obj == null)
            {
                LogHelper.Log("##  Cs:MenuItemPrefabWithoutChildMenu ,func:Create() ,error: obj为null  ##");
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

            // Calls SwitchLastPage directly. Unlike the next-page item, it does not stop a screen
            // effect first.
            PlayControl.Instance.SwitchLastPage();

            // The previous-page recording statistic is sent only during a recording.
            if (RecorderUtility.IsRecording())
            {
                StatisticEventImpl.Instance.SendStatisticEvent(StatisticEventType.VideoRecord_Recording_RightKeyMenu_PrePage);
            }
        }
    }
}

/*
 * Builds the context-menu entry that opens the page-transition dialog. Create loads the shared
 * menu item prefab from the asset bundle, sets a localized label and an empty shortcut, and picks
 * the icon from IsActive, using the ChangeState icon names. No constructor is declared, so
 * IsActive keeps whatever value the base class gives it. DoClick opens the transition dialog,
 * closes the context menu and then records a statistics event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

using DG.Tweening;
using MultiLanguage;
using PriviZo.PPTPage;
using PriviZo.UndoRedo;
using GalroRo;
using PriviZo.Statistic;

namespace EltaTix
{
    class MenuItemOnTransition : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();
            // The prefab comes from the same bundle as the other menu items; a null result is
            // logged by the outer else branch and returned.
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/" + @"contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
    
            //已经取到了对象，设置相应的节点元素
            if (obj != null)
            {
                //Target
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                {
                    // The label is looked up by the transition ID in the language table, so it
                    // follows the current language.
                    Name.text = MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_MODIFYPAGETRANS"); ;
                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:MenuItemChangeState ,func:Create() ,error:修改文本失败 obj中的Name为null  ##", LogHelper.LogType.Error);
                }

                //ShortCutKey 由于装饰器文件没有添加快捷键选项，不能随便添加，于是暂时先设置为空
                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (ShortCutKey != null)
                {
                    // The shortcut is left empty, so the color tag in the disabled branch wraps an
                    // empty string.
                    ShortCutKey.text = string.Empty;
                }
                else if (Name == null)
                {
                    LogHelper.Log("##  Cs:MenuItemChangeState ,func:Create() ,error:修改文本失败 obj中的ShortCutKey为null  ##", LogHelper.LogType.Error);
                }

                //Icon
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (Icon == null)
                {
                    LogHelper.Log("##  Cs:MenuItemChangeState ,func:Create() ,error:获取背景 obj中的Icon为null  ##", LogHelper.LogType.Error);
                }

                //BgImage
                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (BG == null)
                {
                    LogHelper.Log("##  Cs:MenuItemChangeState ,func:Create() ,error:获取背景 obj中的BG为null  ##", LogHelper.LogType.Error);
                }

                // The disabled state loads the ChangeState disabled icon and tags both labels with
                // a color; the enabled state only sets the normal icon.
                if (IsActive == false)
                {
                    if (Name != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/" + @"contextmenuitem.ab"), "ContextMenu_ChangeState_dis");
                        Name.text = string.Format("<color=#{0}>{1}</color>", "BEBEBEFF", Name.text); //修改文字颜色
                        ShortCutKey.text = string.Format("<color=#{0}>{1}</color>", "BEBEBEFF", ShortCutKey.text); //修改文字颜色
                    }
                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/" + @"contextmenuitem.ab"), "ContextMenu_ChangeState_nor");
                }
            }
            else if (obj == null)
            {
                LogHelper.Log("##  Cs:MenuItemChangeState ,func:Create() ,error: obj为null  ##", LogHelper.LogType.Error);
            }

            // The result is returned even when it is null, so the caller must handle a missing
            // prefab.
            return obj;
        }
        protected override void DoDown()
        {
            base.DoDown();
        }
    
        protected override void DoClick()
        {
            base.DoClick();
            // The transition dialog is opened before the context menu is closed, and the
            // statistics event is recorded after both calls.
            UIManager.Instance.Open<DlgTransition>();
            UIManager.Instance.Close<DlgContextMenu>();

            //打点统计
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ThumbnailsBar_Transition_Change]);
        }
    }
}

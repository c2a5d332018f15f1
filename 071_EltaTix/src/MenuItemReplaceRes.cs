/*
 * Builds the context-menu entry that replaces the resource of the selected items and runs the
 * replacement on click. Create follows the same prefab-loading and widget-binding pattern as the
 * other menu items, with a fixed label and no shortcut text. A click hands a coroutine to
 * Task.CreateTask. After one yield, the coroutine reads the current selection, builds a replacer
 * factory over it, and runs ItemResReplacer with a target that ReplaceResUtility derives from that
 * same selection.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Autofac;
using GalroRo;
using PriviZo.DataProvider.BaseData;
using SylaTec;
using EltaTix.ResReplacer;
using Task = ND3DPPTCommon.Task;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    internal class MenuItemReplaceRes : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"),"ContextMenuItemPrefabWithoutChildMenu");
            if(null != obj)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if(null != Name)
                {
                    // The label is a fixed string here rather than a multi-language lookup.
                    Name.text = "替换";
                }
                else
                {
                    Debug.LogError("##  Cs:MenuItemReplaceRes ,func:Create() ,error:修改文本失败 obj中的Name为null  ##");
                }
                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (null != ShortCutKey)
                {
                    ShortCutKey.text = string.Empty;
                }
                else
                {
                    Debug.LogError("##  Cs:MenuItemReplaceRes ,func:Create() ,error:修改文本失败 obj中的ShortCutKey为null  ##");
                }

                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if(null == Icon)
                {
                    Debug.LogError("##  Cs:MenuItemReplaceRes ,func:Create() ,error:获取背景 obj中的Icon为null  ##");
                }

                BG = obj.transform.Find("BG").GetComponent<Image>();
                if(null == BG)
                {
                    Debug.LogError("##  Cs:MenuItemReplaceRes ,func:Create() ,error:获取背景 obj中的BG为null  ##");
                }
                // IsActive decides between the inactive sprite with color-wrapped texts and the
                // normal sprite with plain texts.
                if(!IsActive)
                {
                    if (null != Name)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_ResReplacer_dis");
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                        ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
                    }
                }
                else
                {
                    
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_ResReplacer_nor");
                }
            }
            else if(null == obj)
            {
                Debug.LogError("##  Cs:MenuItemReplaceRes ,func:Create() ,error: obj为null  ##");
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
            // The click handler only schedules the work; the replacement itself runs in
            // DelayExecute.
            Task.CreateTask(DelayExecute(), true);
        }

        private IEnumerator DelayExecute()
        {
            // The enumerator suspends once at this yield before touching the selection, so the
            // replacement runs on a later step rather than inside the click handler.
            yield return null;
            // The selection is read after the yield, so it reflects whatever is selected when the
            // coroutine resumes.
            var selectedItemList = ResolutionExtensions.Resolve<ItemSelection>(DependencyInjection.Container).GetSelectedItems();
            IResReplacerFactory factory = new ResReplacerFactory(selectedItemList);
            ItemResReplacer replacer = new ItemResReplacer();
            // The factory must be assigned before Execute, because Execute is called on this
            // replacer right after.
            replacer.ResReplacerFactory = factory;
            // Unlike the Image and Video child entries, which pass a fixed target, this entry lets
            // GetSelfTarget choose the target from the selected items.
            replacer.Execute(ReplaceResUtility.GetSelfTarget(selectedItemList));
        }
    }
}

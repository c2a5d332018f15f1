/*
 * Builds the "image" child entry of the replace-with submenu and replaces the selected items'
 * resource with an image on click. Create loads the child-item prefab, sets a fixed label and
 * picks the normal or inactive icon from IsActive. A click schedules DelayExecute through
 * Task.CreateTask. After one yield, DelayExecute reads the selection, wraps it in a
 * ResReplacerFactory and runs ItemResReplacer with the fixed Image target.
 */
using System.Collections;
using System.IO;
using Autofac;
using ND3DPPTCommon;
using GalroRo;
using PriviZo.UndoRedo;
using EltaTix.ResReplacer;
using PriviZo.DataProvider.BaseData;
using SylaTec;
using SylaTec.UndoRedoOperations;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Task = ND3DPPTCommon.Task;

namespace EltaTix
{
    internal class MenuItemReplaceToImage : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();
            // Child entries share the ContextMenuChildItem prefab, which the video entry also
            // loads.
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"),"ContextMenuChildItem");
            if(null != obj)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if(null != Name)
                {
                    Name.text = "图片";
                }
                else
                {
                    Debug.LogError("##  Cs:MenuItemReplaceToImage ,func:Create() ,error:修改文本失败 obj中的Name为null  ##");
                }

                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if(null == Icon)
                {
                    Debug.LogError("##  Cs:MenuItemReplaceToImage ,func:Create() ,error:获取背景 obj中的Icon为null  ##");
                }

                BG = obj.transform.Find("BG").GetComponent<Image>();
                if(null == BG)
                {
                    Debug.LogError("##  Cs:MenuItemReplaceToImage ,func:Create() ,error:获取背景 obj中的BG为null  ##");
                }
                // Inactive entries get the inactive sprite and color-wrapped texts; active entries
                // get the normal sprite.
                if(!IsActive)
                {
                    if (null != Name)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_ReplaceToImage_dis");
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                        ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
                    }
                }
                else
                {
                    
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_ReplaceToImage_nor");
                }
            }
            else if(null == obj)
            {
                Debug.LogError("##  Cs:MenuItemReplaceToImage ,func:Create() ,error: obj为null  ##");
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
            // The click only schedules the coroutine, so the replacement runs after this handler
            // returns.
            Task.CreateTask(DelayExecute(), true);
        }

        private IEnumerator  DelayExecute()
        {
            // The enumerator suspends here once before the selection is read.
            yield return null;
            var selectedItemList = ResolutionExtensions.Resolve<ItemSelection>(DependencyInjection.Container).GetSelectedItems();
            IResReplacerFactory factory = new ResReplacerFactory(selectedItemList);
            ItemResReplacer replacer = new ItemResReplacer();
            replacer.ResReplacerFactory = factory;
            // The target is always Image here, whatever the selected items currently hold.
            replacer.Execute(ResReplacerTarget.Image);
        }
    }
}

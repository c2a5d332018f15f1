/*
 * Builds the delete entry of the context menu and, when it is clicked, removes every selected item
 * from the current page. Create builds the entry from the shared bundle prefab with an empty
 * shortcut text. DoDown and DoClick both put the background back to the first sprite in spList. A
 * delete is done only when there is a current file, a current page and at least one selected item.
 * The ArtificialOperationItem service is told about the delete before FileManager removes the
 * items, and the menu closes afterwards when isAutoCloseSelf is set.
 */
using System.Collections.Generic;
using System.IO;
using Autofac;
using GalroRo;
using PriviZo.DataProvider.BaseData;
using PriviZo.Form;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    class MenuItemDeleteForm : MenuItem
    {
        public override GameObject Create()
        {
            base.Create();
            obj = LoadABResource(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");
            if (obj != null)
            {
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                    Name.text = MultiLanguageDef.MenuItem_Form_Delete;
                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                // This entry has no shortcut key, so the hint is empty. In the inactive case the
                // grey format then yields "<color=#BEBEBEFF></color>".
                if (ShortCutKey != null)
                    ShortCutKey.text = string.Empty;
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (Icon == null)
                {
                    LogHelper.Log("##  Cs:MenuItemDeleteItem ,func:Create() ,error:获取背景 obj中的Icon为null  ##");
                }
                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (BG == null)
                {
                    LogHelper.Log("##  Cs:MenuItemDeleteItem ,func:Create() ,error:获取背景 obj中的BG为null  ##");
                }
                if(!IsActive)
                {
                    if (Name != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_FormDelete_dis");
                        Name.text = string.Format("<color=#BEBEBEFF>{0}</color>", Name.text);
                        ShortCutKey.text = string.Format("<color=#BEBEBEFF>{0}</color>", ShortCutKey.text);
                    }
                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/contextmenuitem.ab"), "ContextMenu_FormDelete_nor");
                }
            }
            else if (obj == null) 
            {
                LogHelper.Log("##  Cs:MenuItemDeleteItem ,func:Create() ,error: obj为null  ##");
            }
            return obj;
        }
        protected override void DoDown()
        {
            base.DoDown();
            // Pressing resets the background to spList[0], so this entry shows that sprite while
            // the pointer is held.
            BG.sprite = spList[0];
        }
        protected override void DoClick()
        {
            base.DoClick();
            // The background is reset again on click, before any delete work runs.
            BG.sprite = spList[0];

            List<BaseInstance> baseInstances = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            // All four conditions must hold. A null or empty selection, or a missing file or page,
            // skips the delete entirely.
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null && baseInstances != null && baseInstances.Count > 0)
            {
                // OnDeleteItems runs first, while the items are still on the page, and receives
                // the same file, page and list that are then removed.
                DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnDeleteItems(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, baseInstances);
                
                FileManager.Instance.RemoveItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, baseInstances);
            }
            // The menu closes whenever the flag is set, even when no item was deleted.
            if (isAutoCloseSelf)
                UIManager.Instance.Close<DlgContextMenu>();
        }
    }
}

/*
 * Builds the context-menu entry that removes the hyperlink from one item and records the change
 * for undo. The item comes from the constructor; the parameterless constructor leaves it null.
 * DoClick closes the context menu, then takes one of two undo paths. For a text item, it snapshots
 * every text being edited before clearing the link and completes the snapshot afterwards. For any
 * other hyperlink holder, it adds an undo operation built with the item and a null link before
 * clearing. The two helper methods bracket the change: the start one must run before
 * SetHyperlinkData(null) and the end one after it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using DG.Tweening;
using MultiLanguage;
using Autofac;
using PriviZo;
using PriviZo.Hyperlink;
using PriviZo.Form;
using PriviZo.UndoRedo;
using PriviZo.FlyingText3D.ItemText;
using SylaTec;
using GalroRo;
using EltaTix.UndoRedoOperations;
using PriviZo.PPTPage;
using PriviZo.Statistic;
using System.Collections.Generic;

namespace EltaTix
{
    /// <summary>
    /// 超链接删除菜单项
    /// </summary>
    class MenuItemHyperlinkDelete : MenuItem
    {
        /// <summary>
        /// 超链接对象
        /// </summary>
        IHyperlinkInstance HyperlinkItem = null;

        /// <summary>
        /// Stores the item whose hyperlink DoClick will clear.
        /// </summary>
        public MenuItemHyperlinkDelete(IHyperlinkInstance item)
        {
            HyperlinkItem = item;
        }
        /// <summary>
        /// With this constructor HyperlinkItem stays null, and DoClick takes the non-text branch,
        /// because the "is" test is false for null.
        /// </summary>
        public MenuItemHyperlinkDelete()
        { }
        public override GameObject Create()
        {
            base.Create();
            // The prefab is loaded from the shared context-menu bundle; a null result is logged by
            // the outer else branch and returned.
            obj = LoadABResource(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/" + @"contextmenuitem.ab"), "ContextMenuItemPrefabWithoutChildMenu");

            //已经取到了对象，设置相应的节点元素
            if (obj != null)
            {
                //Target
                Name = obj.transform.Find("Container/Name").GetComponent<Text>();
                if (Name != null)
                {
                    // The label text is looked up by ID in the language table, so it follows the
                    // current language.
                    Name.text = MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_CANCELHYPERLINK");
                }
                else if (Name == null)
                {
                    Debug.LogError("##  Cs:MenuItemChangeBackGround ,func:Create() ,error:修改文本失败 obj中的Name为null  ##");
                }

                //ShortCutKey 由于装饰器文件没有添加快捷键选项，不能随便添加，于是暂时先设置为空
                ShortCutKey = obj.transform.Find("Container/ShortCutKey").GetComponent<Text>();
                if (ShortCutKey != null)
                {
                    ShortCutKey.text = string.Empty;
                }
                else if (Name == null)
                {
                    Debug.LogError("##  Cs:MenuItemChangeBackGround ,func:Create() ,error:修改文本失败 obj中的ShortCutKey为null  ##");
                }

                //Icon
                Icon = obj.transform.Find("Container/Icon").GetComponent<Image>();
                if (Icon == null)
                {
                    Debug.LogError("##  Cs:MenuItemChangeBackGround ,func:Create() ,error:获取背景 obj中的Icon为null  ##");
                }

                //BgImage
                BG = obj.transform.Find("BG").GetComponent<Image>();
                if (BG == null)
                {
                    Debug.LogError("##  Cs:MenuItemChangeBackGround ,func:Create() ,error:获取背景 obj中的BG为null  ##");
                }

                // The disabled state loads the DeleteHyperlink disabled icon and wraps both labels
                // in a color tag; the enabled state only sets the normal icon.
                if (IsActive == false)
                {
                    if (Name != null)
                    {
                        Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/" + @"contextmenuitem.ab"), "ContextMenu_DeleteHyperlink_dis");
                        Name.text = string.Format("<color=#{0}>{1}</color>", "BEBEBEFF", Name.text); //修改文字颜色
                        ShortCutKey.text = string.Format("<color=#{0}>{1}</color>", "BEBEBEFF", ShortCutKey.text); //修改文字颜色
                    }
                }
                else
                {
                    Icon.sprite = LoadAbresourceForSprite(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/" + @"contextmenuitem.ab"), "ContextMenu_DeleteHyperlink_nor");
                }
            }
            else if (obj == null)
            {
                Debug.LogError("##  Cs:MenuItemChangeBackGround ,func:Create() ,error: obj为null  ##");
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
            // The context menu is closed before the link changes, so the dialog is already gone
            // when the text update and undo recording run.
            UIManager.Instance.Close<DlgContextMenu>();
            // The "is" test is false for null, so a null item falls through to the else branch.
            if (HyperlinkItem is ItemText)
            {
                // The texts come from the current text selection, not from HyperlinkItem alone, so
                // the undo snapshot covers every text being edited, grouped by its owning
                // instance.
                Dictionary<PriviZo.DataProvider.BaseData.BaseInstance, List<ItemText>> editItemTexts = DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText();
                //UndoRedo
                UndoRedoItemTextModify undoRedo = OnStartChangeTextProperty(editItemTexts);

                // The link is cleared between the start and end records, so the undo entry
                // captures the text state on both sides of this one change.
                HyperlinkItem.SetHyperlinkData(null);

                // The same dictionary goes to the end step, so the after state is read from the
                // same texts that were snapshotted before.
                OnEndChangeTextProperty(editItemTexts, undoRedo);
            }
            else
            {
                //处理撤销重做
                UndoRedoHyperlinkAdd setAndCancel = new UndoRedoHyperlinkAdd(HyperlinkItem, null);
                // The operation is created and added while the item still holds its old link and
                // is given null as the new link, matching the clear on the next line.
                UndoRedoManager.Instance.AddOperation(setAndCancel);

                HyperlinkItem.SetHyperlinkData(null);
            }
        }


        /// <summary>
        /// 文本属性修改前，记录操作
        /// </summary>
        UndoRedoItemTextModify OnStartChangeTextProperty(Dictionary<PriviZo.DataProvider.BaseData.BaseInstance, List<ItemText>> editItemTexts)
        {
            // A fresh operation is made for each click, so snapshots from earlier clicks are never
            // mixed in.
            UndoRedoItemTextModify undoRedo = new UndoRedoItemTextModify();
            //记录参与操作的文本的数据
            undoRedo.StartRecord(editItemTexts);
            // The returned operation has only its start state; it stays out of the undo stack
            // until OnEndChangeTextProperty finishes it.
            return undoRedo;
        }

        /// <summary>
        /// 文本属性修改后，记录操作
        /// </summary>
        void OnEndChangeTextProperty(Dictionary<PriviZo.DataProvider.BaseData.BaseInstance, List<ItemText>> editItemTexts, UndoRedoItemTextModify undoRedo)
        {
            // Containers and borders are updated before EndRecord, so the end snapshot is taken
            // after the layout has been adjusted.
            DependencyInjection.Container.Resolve<TextSelection>().UpdateItemTextConainterAndAutoAdjustBorder(editItemTexts);
            // A null operation skips recording altogether, though the layout update above still
            // runs.
            if (undoRedo != null)
            {
                undoRedo.EndRecord();
                // An operation that fails IsVaild is dropped and never reaches UndoRedoManager, so
                // no empty undo step is stored.
                if (undoRedo.IsVaild())
                {
                    UndoRedoManager.Instance.AddOperation(undoRedo);
                }
            }
        }
    }
}

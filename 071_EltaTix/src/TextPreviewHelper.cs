/*
 * Takes and restores snapshots of text item state around editing. RecordPreviewText asks the
 * TextSelection service, resolved from the container, for the text items being edited, grouped by
 * owning instance. It stores a cloned TextInfo per item and then ends note input fields that are
 * still open. RestorePreviewText writes clones of those snapshots back to each item and optionally
 * refits text backgrounds. It then hands the affected items back to TextSelection to update or
 * sync containers, split by whether their border can auto-adjust.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Autofac;
using PriviZo.DataProvider.BaseData;
using EffectBackGround;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;
using GalroRo;


namespace EltaTix
{
    class TextPreviewHelper
    {
        /// <summary>
        /// One snapshot per owning instance: attachInstance is the key from CollectEditItemText,
        /// and textInfo maps each of its ItemText objects to the TextInfo cloned at record time.
        /// </summary>
        public struct RecordInfo
        {
            public BaseInstance attachInstance;
            public Dictionary<ItemText, TextInfo> textInfo; //这里以 Instance 为单位查找到的所有 Instance.GetTextInfo 记录
        }
        public static List<RecordInfo> RecordPreviewText()
        {
            List<RecordInfo> textInfos = new List<RecordInfo>();
            //先给外部存储获取
            Dictionary<BaseInstance, List<ItemText>> textCollect = DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText();
            foreach (var kv in textCollect)
            {
                //保存文本|边框|边框的边距|相邻间隔|字间距|行间距|气泡指向|背景边距|圆点大小|行数
                Dictionary<ItemText, TextInfo> eachItemTextInfo = new Dictionary<ItemText, TextInfo>();
                for (int i = 0; i < kv.Value.Count; i++)
                {
                    TextInfo textInfo = CloneItemText(kv.Value[i]); //这里记录的时候，一定要记录整个的数据，包括坐标、大小，因为恢复的时候，可能是边框组件的阴影换行带来的数据更新需求
                    eachItemTextInfo[kv.Value[i]] = textInfo;
                }

                //以 Instance 为单位
                textInfos.Add(new RecordInfo { textInfo = eachItemTextInfo, attachInstance = kv.Key });
            }

            //结束输入状态 点空白处时记录文本预览内容-修Bug0074603
            if (NoteModel.NotePanel != null)
            {
                // Note input is deactivated only when the panel exists, its root object is active
                // and IsEnterNote is false, and the narrow panel gets the same check. This runs
                // after the snapshot, so the recorded text is what was there before deactivation.
                if (NoteModel.NotePanel.Root != null && NoteModel.NotePanel.Root.gameObject.activeSelf)
                {
                    if (!NoteModel.NotePanel.IsEnterNote)
                    {
                        NoteModel.NotePanel.DeactivateInputField();
                    }
                }
            }

            if (NoteNarrowModel.NoteNarrowPanel != null)
            {
                if (NoteNarrowModel.NoteNarrowPanel.Root != null && NoteNarrowModel.NoteNarrowPanel.Root.gameObject.activeSelf)
                {
                    if (!NoteNarrowModel.NoteNarrowPanel.IsEnterNoteNarrow)
                    {
                        NoteNarrowModel.NoteNarrowPanel.DeactivateInputField();
                    }
                }
            }

            return textInfos;
        }

        /// <summary>
        /// 还原文字内容记录
        /// </summary>
        /// <param name="textInfo"></param>
        public static void RestorePreviewText(List<RecordInfo> textInfos, bool isUpdateText = true)
        {
            // Null or empty input returns before any TextSelection call.
            if (textInfos == null || textInfos.Count == 0) return;

            Dictionary<BaseInstance, List<ItemText>> canAdjustReplaceInstances = new Dictionary<BaseInstance, List<ItemText>>();
            Dictionary<BaseInstance, List<ItemText>> sureReplaceInstances = new Dictionary<BaseInstance, List<ItemText>>();
            for (int i = 0; i < textInfos.Count; i++)
            {
                RecordInfo record = textInfos[i];
                if (record.textInfo != null)
                {
                    // An attachInstance that is an ItemText goes to canAdjustReplaceInstances when
                    // Text3DUtility.IsCanAutoAdjustBorder accepts it, and to sureReplaceInstances
                    // otherwise. Any other instance goes to canAdjustReplaceInstances, and a
                    // repeated attachInstance replaces its earlier entry.
                    if (record.attachInstance is ItemText)
                    {
                        ItemText item = record.attachInstance as ItemText;
                        if (Text3DUtility.IsCanAutoAdjustBorder(item))
                        {
                            canAdjustReplaceInstances[record.attachInstance] = record.textInfo.Keys.ToList(); //这里需要进行额外的处理，UndoRedoOperationInfo 其实并没有记录 record instance 在调用 SerializeBytes ，所以在undo/redo 的时候，需要调用这个
                        }
                        else
                        {
                            sureReplaceInstances[record.attachInstance] = record.textInfo.Keys.ToList();
                        }
                    }
                    else
                    {
                        canAdjustReplaceInstances[record.attachInstance] = record.textInfo.Keys.ToList(); //这里需要进行额外的处理，UndoRedoOperationInfo 其实并没有记录 record instance 在调用 SerializeBytes ，所以在undo/redo 的时候，需要调用这个
                    }
                    foreach (var itemKV in record.textInfo)
                    {
                        //还原边框数据
                        if (itemKV.Key == null)
                        {
                            continue;
                        }
                        // Applies a Clone rather than the stored TextInfo itself, so the stored
                        // object is not handed to the item.
                        TextInfo recordText = (TextInfo)itemKV.Value.Clone();
                        //给 Textbox 里面的数据也做一份更新
                        //如果输入框是激活状态，还需要更新输入框的数据
                        FlyingText3DInput textInput = itemKV.Key.Root?.GetComponent<FlyingText3DInput>();

                        // A focused FlyingText3DInput receives the data first, with false as its
                        // second argument, and then the item itself is updated. Otherwise only the
                        // item is updated.
                        if (textInput != null && textInput.IsFocus)
                        {
                            textInput.SetTextObjectInfo(recordText, false);
                            itemKV.Key.SetTextInfo(recordText);
                        }
                        else
                        {
                            itemKV.Key.SetTextInfo(recordText);
                        }

                        // With isUpdateText, the TextInfo just set is read back from the item,
                        // fitted to the item's background effect type and set again, so
                        // SetTextInfo runs twice per item.
                        if (isUpdateText)
                        {
                            //适配边框
                            TextInfo textInfo = TextInfo.ParseTextInfo(itemKV.Key);
                            IEffectBackControl.ItemTextFitTextBackground(ref textInfo, (EffectBackTypeEnum)itemKV.Key.effectBackTypeEnum);
                            itemKV.Key.SetTextInfo(textInfo);
                        }
                    }
                }
            }

            // isUpdateText picks the follow-up. The two groups go to
            // UpdateItemTextConainterAndAutoAdjustBorder and UpdateItemTextConainter respectively,
            // or otherwise both go to SyncTextData.
            if (isUpdateText)
            {
                DependencyInjection.Container.Resolve<TextSelection>().UpdateItemTextConainterAndAutoAdjustBorder(canAdjustReplaceInstances);
                DependencyInjection.Container.Resolve<TextSelection>().UpdateItemTextConainter(sureReplaceInstances);
            }
            else 
            {
                DependencyInjection.Container.Resolve<TextSelection>().SyncTextData(canAdjustReplaceInstances);
                DependencyInjection.Container.Resolve<TextSelection>().SyncTextData(sureReplaceInstances);
            }


       
        }


        /// <summary>
        /// A null item yields default(TextInfo); otherwise the result is a Clone of the TextInfo
        /// parsed from the item.
        /// </summary>
        private static TextInfo CloneItemText(ItemText itemText)
        {
            TextInfo newTextInfo = default(TextInfo);
            if (itemText != null)
            {
                newTextInfo = (TextInfo)TextInfo.ParseTextInfo(itemText).Clone();
            }

            return newTextInfo;
        }
    }
}

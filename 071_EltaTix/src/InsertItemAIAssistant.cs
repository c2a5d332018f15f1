/*
 * Turns a resource path into an AI assistant item on the current page of the current file. The
 * path is resolved to character data, then wrapped in item data with the default enter and exit
 * texts, and the item is added through the file manager. When undo recording is requested, the add
 * is also reported as an undoable operation and the selection is cleared.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Autofac;
using PriviZo.DataProvider.BaseData;
using GalroRo;
using BasicOperation;
using SylaTec;
using AIAssistant;
using AIAssistantComponent;
namespace EltaTix
{
    [Autofac.Register(Singleton = true)]
    public class InsertItemAIAssistant : IInsertItem
    {
        public void Insert(string resPath, Action<int, PriviZo.DataProvider.BaseData.BaseInstance> callback = null)
        {
            // This call resolves to the string and bool overload, so adds from this entry point
            // are always recorded for undo and redo.
            Insert(resPath, true);
        }
        public void Insert(string resPath, bool isUndoRedo)
        {
            AIAssistant.CharacterDataEx character = null;
            if (AIAssistant.CharacterModuleManager.Instance.LocalCharacterDataSet != null)
            {
                // 从元素Url获取对应的元素信息
                character = AIAssistant.CharacterModuleManager.Instance.LocalCharacterDataSet.GetCharacterDataByUrl(resPath);
            }
            // A null data set and an unmatched path both end here: nothing is added and only an
            // error is logged.
            if (character == null)
            {
                global::LogHelper.Log("## Uni Cs:InsertItemaAIAssistant func:Insert(), error: characterdata is null", global::LogHelper.LogType.Error);
            }
            else
            {
                InsertData(character, isUndoRedo);
            }
        }
        public void InsertData(AIAssistant.CharacterDataEx cha, bool isUndoRedo)
        {
            AIAssistantComponent.ItemDataAIAssistant editorData = new AIAssistantComponent.ItemDataAIAssistant();
            editorData.characterData = cha;
            editorData.talkList = new List<AITalkingData>();
            // The enter and exit talks start as text with the manager's default content, and the
            // talk list starts empty.
            editorData.enterTalk = new AIAssistantComponent.AITalkingData(AIManager.Instance.defaultEnter, AITalkingDataType.Enter, true, AIContentType.Text);
            editorData.exitTalk = new AIAssistantComponent.AITalkingData(AIManager.Instance.defaultExit, AITalkingDataType.Exit, true, AIContentType.Text);

            Insert(editorData, isUndoRedo);
        }
        void Insert(AIAssistantComponent.ItemDataAIAssistant data, bool isUndoRedo = true)
        {
            AIAssistantComponent.ItemAIAssistant aIAssistantComponent = new AIAssistantComponent.ItemAIAssistant(data);
            FileManager.Instance.AddItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, aIAssistantComponent, null);

            // When this is false, the item is still added to the page, but no undo entry is made
            // and the selection stays as it was.
            if (isUndoRedo)
            {
                Autofac.DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnAddItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, aIAssistantComponent);
                SelectionManager.Instance.ClearSelection();
            }
        }
        public bool IsValid(string resPath)
        {
            // Every path is accepted here. A path with no matching data is only caught later in
            // Insert, which logs an error.
            return true;
        }
    }
}

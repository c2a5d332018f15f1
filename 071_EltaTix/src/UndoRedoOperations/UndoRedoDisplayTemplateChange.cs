/*
 * Holds two undo records. One switches a page's display template index between two recorded values
 * and asks TemplateController to refresh the page. The other swaps the AI assistant on a page. It
 * snapshots the old assistant's enter talk, exit talk and talk list as passed in, and the new
 * assistant's as they are at construction. On redo or undo it swaps the items in the file when the
 * character Url differs, writes back the talks and selects the assistant when its page is being
 * shown.
 */
using System.Collections.Generic;
using AIAssistantComponent;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.UndoRedo;
using GalroRo;
using UnityEngine;
using FileManager = GalroRo.FileManager;

namespace EltaTix.UndoRedoOperations
{
    internal class UndoRedoDisplayTemplateChange : UndoRedoOperation
    {
        int preTemplateIndex;
        int nextTemplateIndex;
        PriviZo.PPTPage.PageInstance pageInstance;

        public UndoRedoDisplayTemplateChange(int preIndex, int nextIndex, PriviZo.PPTPage.PageInstance page)
        {
            preTemplateIndex = preIndex;
            nextTemplateIndex = nextIndex;

            pageInstance = page;
        }


        /// <summary>
        /// Calls the base implementation first, then sets the stored earlier index and refreshes
        /// the page's template display.
        /// </summary>
        public override void Undo()
        {
            base.Undo();
            pageInstance.DisplayTemplateIndex = preTemplateIndex;
            TemplateController.Instance.RefreshTemplate(pageInstance);
        }

        public override void Redo()
        {
            base.Redo();
            pageInstance.DisplayTemplateIndex = nextTemplateIndex;
            TemplateController.Instance.RefreshTemplate(pageInstance);
        }
    }

    class UndoRedoAIExchange  :UndoRedoOperation
    {
        private FileInstance _file;
        private PageInstance _page;
        private ItemAIAssistant _preAI;
        private ItemAIAssistant _afterAI;
        private AITalkingData _preEnterTalk = new AITalkingData();
        private AITalkingData _preExitTalk = new AITalkingData();
        private List<AITalkingData> _preTalkList = new List<AITalkingData>();
        private AITalkingData _afterEnterTalk = new AITalkingData();
        private AITalkingData _afterExitTalk = new AITalkingData();
        private List<AITalkingData> _afterTalkList = new List<AITalkingData>();
        /// <summary>
        /// The new assistant's talks are read from afterAI here, so this must be built once afterAI
        /// holds the talks to be restored, while the old assistant's talks come from the arguments.
        /// Each snapshot is a separate AITalkingData filled through Clone. Both preTalkList and
        /// afterAI's talkList must be non-null, since their Count is read.
        /// </summary>
        public UndoRedoAIExchange(FileInstance file, PageInstance page, ItemAIAssistant preAI, ItemAIAssistant afterAI, AITalkingData preEnterTalk, AITalkingData preExitTalk, List<AITalkingData> preTalkList) :base()
        {
            this._file = file;
            this._page = page;
            this._preAI = preAI;
            this._afterAI = afterAI;
            this._preEnterTalk.Clone(preEnterTalk);
            this._preExitTalk.Clone(preExitTalk);
            for (int i = 0; i < preTalkList.Count; i++)
            {
                AITalkingData data = new AITalkingData();
                data.Clone(preTalkList[i]);
                this._preTalkList.Add(data);
            }

            this._afterEnterTalk.Clone(afterAI.itemAIAAssistantData.enterTalk);
            this._afterExitTalk.Clone(afterAI.itemAIAAssistantData.exitTalk);
            for (int i = 0; i < afterAI.itemAIAAssistantData.talkList.Count; i++)
            {
                AITalkingData data = new AITalkingData();
                data.Clone(afterAI.itemAIAAssistantData.talkList[i]);
                this._afterTalkList.Add(data);
            }
        }

        public override void Redo()
        {
            if (this._file != null && this._page != null && this._preAI != null && this._afterAI != null)
            {
                // When both assistants use the same character Url, the page item is kept and only
                // its talk data changes; otherwise the old item is removed from the file before
                // the new one is added.
                if (!this._preAI.itemAIAAssistantData.characterData.Url.Equals(this._afterAI.itemAIAAssistantData.characterData.Url))
                {
                    FileManager.Instance.RemoveItem(this._file, this._page, this._preAI);
                    FileManager.Instance.AddItem(this._file, this._page, this._afterAI);
                }
                AITalkingDataManager.Instance.ChangeData(this._afterAI, this._afterAI.itemAIAAssistantData.enterTalk, this._afterEnterTalk);
                AITalkingDataManager.Instance.ChangeData(this._afterAI, this._afterAI.itemAIAAssistantData.exitTalk, this._afterExitTalk);
                // Enter and exit talks go through ChangeData, while the talk list is replaced by
                // direct assignment of the stored list.
                this._afterAI.itemAIAAssistantData.talkList = this._afterTalkList;
                // Selection only happens when the record's page is the current page of the current
                // file, so undoing or redoing for another page changes data without touching the
                // selection.
                if (this._file == FileManager.Instance.CurrentFile && this._page == FileManager.Instance.CurrentFile.CurrentPage)
                {
                    BasicOperation.SelectionManager.Instance.Select(new List<GameObject> { this._afterAI.Root });
                }
            }
        }

        public override void Undo()
        {
            if (this._file != null && this._page != null && this._preAI != null && this._afterAI != null)
            {
                if (!this._preAI.itemAIAAssistantData.characterData.Url.Equals(this._afterAI.itemAIAAssistantData.characterData.Url))
                {
                    FileManager.Instance.RemoveItem(this._file, this._page, this._afterAI);
                    FileManager.Instance.AddItem(this._file, this._page, this._preAI);
                }
                AITalkingDataManager.Instance.ChangeData(this._preAI, this._preAI.itemAIAAssistantData.enterTalk, this._preEnterTalk);
                AITalkingDataManager.Instance.ChangeData(this._preAI, this._preAI.itemAIAAssistantData.exitTalk, this._preExitTalk);
                this._preAI.itemAIAAssistantData.talkList = this._preTalkList;
                if (this._file == FileManager.Instance.CurrentFile && this._page == FileManager.Instance.CurrentFile.CurrentPage)
                {
                    BasicOperation.SelectionManager.Instance.Select(new List<GameObject> { this._preAI.Root });
                }
            }
        }
    }
}

/*
 * Holds two undo records for AI talk entries. One swaps a whole entry between a before state and
 * an after state through ChangeData on its assistant. The other swaps only an entry's text
 * content. Each stores its states at construction and, when all stored references are non-null,
 * hands the chosen state to AITalkingDataManager. Unlike the add and delete records, neither
 * checks which file or page is current.
 */
using PriviZo.UndoRedo;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using AIAssistantComponent;
using GalroRo;

namespace EltaTix.UndoRedoOperations
{
    public class UndoRedoAITalkDataChange : UndoRedoOperation
    {
        private FileInstance _file;
        private PageInstance _page;
        private ItemAIAssistant _ai;
        private AITalkingData _data = new AITalkingData();
        private AITalkingData _preData;
        private AITalkingData _afterData;
        /// <summary>
        /// The after state comes before the before state in the parameter list, so swapping the
        /// last two arguments makes undo and redo trade places.
        /// </summary>
        public UndoRedoAITalkDataChange(FileInstance file, PageInstance page, ItemAIAssistant ai, AITalkingData data,AITalkingData afterData ,AITalkingData preData)
        {
            this._file = file;
            this._page = page;
            this._ai = ai;
            this._data = data;
            this._preData = preData;
            this._afterData = afterData;
        }

        public override void Redo()
        {
            if(this._file != null && this._page != null && this._ai != null && this._data !=null)
            {
                AITalkingDataManager.Instance.ChangeData(this._ai, this._data, this._afterData);
            }
        }

        public override void Undo()
        {
            if (this._file != null && this._page != null && this._ai != null && this._data != null)
            {
                AITalkingDataManager.Instance.ChangeData(this._ai, this._data, this._preData);
            }
        }
    }

    public class UndoRedoAITalkDataContentChange : UndoRedoOperation
    {
        private FileInstance _file;
        private PageInstance _page;
        private AITalkingData _data = new AITalkingData();
        private string _preContent;
        private string _afterContent;
        /// <summary>
        /// The previous content is read from data.Content here, so this must be constructed before
        /// the new text is written into the entry; otherwise undo restores the already-changed
        /// text.
        /// </summary>
        public UndoRedoAITalkDataContentChange(FileInstance file, PageInstance page, AITalkingData data, string afterContent)
        {
            this._file = file;
            this._page = page;
            this._data = data;
            this._preContent = data.Content;
            this._afterContent = afterContent;
        }

        public override void Redo()
        {
            if (this._file != null && this._page != null && this._data != null)
            {
                AITalkingDataManager.Instance.ChangeData(_data, this._afterContent);
            }
        }

        public override void Undo()
        {
            if (this._file != null && this._page != null && this._data != null)
            {
                AITalkingDataManager.Instance.ChangeData(_data, this._preContent);
            }
        }
    }
}

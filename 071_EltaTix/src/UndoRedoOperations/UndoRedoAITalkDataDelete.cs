/*
 * Records that a talk entry was removed from a given position: redo removes it again and undo puts
 * it back at that same index. Like the add record, both directions run only when the stored file
 * and page are the current file and its current page.
 */
using PriviZo.UndoRedo;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using AIAssistantComponent;
using GalroRo;

namespace EltaTix.UndoRedoOperations
{
    public class UndoRedoAITalkDataDelete : UndoRedoOperation
    {
        private FileInstance fileInstance = null;
        private PageInstance pageInstance = null;
        private AITalkingData data = null;
        /// <summary>
        /// The position the entry held when it was deleted; the same value is handed to both the
        /// removal and the re-insertion.
        /// </summary>
        private int index = -1;
        public UndoRedoAITalkDataDelete(FileInstance file, PageInstance page, AITalkingData aITalkingData, int index)
        {
            fileInstance = file;
            pageInstance = page;
            data = aITalkingData;
            this.index = index;
        }

        public override void Redo()
        {
            if (fileInstance == GalroRo.FileManager.Instance.CurrentFile && pageInstance == GalroRo.FileManager.Instance.CurrentFile.CurrentPage)
            {
                AITalkingDataManager.Instance.RemoveTalkData(data, index);
            }
        }

        public override void Undo()
        {
            if (fileInstance == GalroRo.FileManager.Instance.CurrentFile && pageInstance == GalroRo.FileManager.Instance.CurrentFile.CurrentPage)
            {
                AITalkingDataManager.Instance.AddTalkData(data, index);
            }
        }
    }
}

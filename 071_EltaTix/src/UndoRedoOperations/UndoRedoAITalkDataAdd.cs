/*
 * Records that one AI talk entry was added, so redo adds it again and undo removes it. Both
 * directions act only while the recorded file is the current file and the recorded page is that
 * file's current page. Otherwise the call does nothing. The entry is passed to the manager with -1
 * rather than a stored position.
 */
using PriviZo.UndoRedo;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using AIAssistantComponent;
using GalroRo;

namespace EltaTix.UndoRedoOperations
{
    public class UndoRedoAITalkDataAdd : UndoRedoOperation
    {
        private FileInstance fileInstance = null;
        private PageInstance pageInstance = null;
        private AITalkingData talkData = null;
        public UndoRedoAITalkDataAdd(FileInstance file, PageInstance page, AITalkingData data)
        {
            fileInstance = file;
            pageInstance = page;
            talkData = data;
        }

        public override void Redo()
        {
            if (fileInstance == GalroRo.FileManager.Instance.CurrentFile && pageInstance == GalroRo.FileManager.Instance.CurrentFile.CurrentPage)
            {
                AITalkingDataManager.Instance.AddTalkData(talkData, -1);
            }
        }
        public override void Undo()
        {
            if (fileInstance == GalroRo.FileManager.Instance.CurrentFile && pageInstance == GalroRo.FileManager.Instance.CurrentFile.CurrentPage)
            {
                AITalkingDataManager.Instance.RemoveTalkData(talkData, -1);
            }
        }
    }
}

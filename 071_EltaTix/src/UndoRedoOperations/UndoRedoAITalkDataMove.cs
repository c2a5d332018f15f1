/*
 * Records a reorder of AI talking data entries on one page so that it can be replayed or reversed
 * through AITalkingDataManager.Instance.MoveData. Redo passes the pre indexes as the source and
 * the target indexes as the destination. Undo swaps the two index lists, so the same call moves
 * the entries back.
 */
using AIAssistantComponent;
using SylaTec.UndoRedoOperations;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.UndoRedo;
using System.Collections.Generic;

namespace EltaTix.UndoRedoOperations
{
    public class UndoRedoAITalkDataMove : PriviZo.UndoRedo.UndoRedoOperation
    {
        private FileInstance fileInstance = null;
        private PageInstance pageInstance = null;

        private List<AITalkingData> listTalkDatas = null;
        private List<int> listPreIndexs = new List<int>();
        private List<int> listTargetIndexs = new List<int>();

        public UndoRedoAITalkDataMove(FileInstance file, PageInstance page, List<AITalkingData> listDatas,
            List<int> preIndexs, List<int> targetIndexs)
        {
            this.fileInstance = file;
            this.pageInstance = page;
            // The lists are stored as passed. Assignment keeps the caller's references, which
            // replace the empty lists the field initializers created.
            this.listTalkDatas = listDatas;
            this.listPreIndexs = preIndexs;
            this.listTargetIndexs = targetIndexs;
        }

        public override void Redo()
        {
            // Nothing moves unless there is at least one entry. fileInstance is only checked for
            // null here, since the page ID alone identifies where the move happens.
            if (fileInstance != null && pageInstance != null && listTalkDatas.Count > 0)
            {
                AITalkingDataManager.Instance.MoveData(pageInstance.PageID, listTalkDatas, listPreIndexs, listTargetIndexs);
            }
        }

        public override void Undo()
        {
            if (fileInstance != null && pageInstance != null && listTalkDatas.Count > 0)
            {
                AITalkingDataManager.Instance.MoveData(pageInstance.PageID, listTalkDatas, listTargetIndexs, listPreIndexs);
            }
        }
    }
}

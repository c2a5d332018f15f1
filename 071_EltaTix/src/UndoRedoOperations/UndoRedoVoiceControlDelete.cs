/*
 * Undo operation for deleting voice control entries on pages. The constructor stores the file and
 * pages, and looks up the index in the file of each non-null page through FileManager. Undo and
 * Redo check that a file, pages and indices are all present.
 */
using EltaTix.VoiceControl;
using EltaTix.VoiceControl.DataModel;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.UndoRedo;
using System.Collections.Generic;

namespace EltaTix.UndoRedoOperations {
    /// <summary>
    /// 语音控制删除UndoRedoOperation
    /// </summary>
    public class UndoRedoVoiceControlDelete : UndoRedoOperation
    {

        private FileInstance fileInstance;
        private List<PageInstance> listPages;
        private List<VoiceControlOperation> voiceOperations;
        private List<int> voiceOperationIndexs;
        public List<VoiceControlOperation> Operations
        {
            get
            {
                return voiceOperations;
            }
        }

        /// <summary>
        /// Holds one index per non-null page. When the page list contains a null, this list is
        /// shorter than listPages and the positions no longer line up.
        /// </summary>
        List<int> listPageIndexs = new List<int>();

        public UndoRedoVoiceControlDelete(FileInstance file, List<PageInstance> pages)
        {
            fileInstance = file;
            listPages = pages;

            // A null or empty page list leaves listPageIndexs empty.
            if (pages != null && pages.Count > 0)
            {
                for (int i = 0; i < pages.Count; i++)
                {
                    PageInstance p = pages[i];

                    if (p != null)
                    {
                        int idx = GalroRo.FileManager.Instance.GetPageIndex(file, p);

                        listPageIndexs.Add(idx);
                    }
                }
            }
        }

        public override void Redo()
        {
            if (fileInstance != null && listPages != null && listPages.Count > 0 && listPageIndexs != null && listPageIndexs.Count > 0)
            {
            }
        }

        public override void Undo()
        {
            if (fileInstance != null && listPages != null && listPages.Count > 0 && listPageIndexs != null && listPageIndexs.Count > 0)
            {
            }
        }
    }

}

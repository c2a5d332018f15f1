/*
 * Undoes and redoes edits to page notes using two alternative sources of saved text. Callers
 * either register per-page note text through UndoNoteContent and RedoNoteContent, or capture a
 * page list with StartRecord and EndRecord. Undo and Redo use the registered dictionary when it
 * holds any entries, writing the text back to matching pages in the current file. Only when that
 * dictionary is empty do they fall back to the recorded snapshots. In either case, the current
 * page's note is then passed to NoteManager.
 */
using System.Collections.Generic;
using UnityEngine;
using PriviZo.UndoRedo;
using PriviZo.PPTPage;
using SylaTec;
using GalroRo;

namespace EltaTix.UndoRedoOperations
{
    //页面备注Undo Redo栈
    public class UndoRedoNoteContent: UndoRedoOperation
    {
        /// <summary>
        /// Maps each page to the note text read from its page data at the moment the record was
        /// made.
        /// </summary>
        struct RecordInfo
        {
            public Dictionary<PageInstance, string> pageTransition;            
        }
        Dictionary<PageInstance, string> _undoContentDiy = new Dictionary<PageInstance, string>();//存储备注每次Undo的数据
        Dictionary<PageInstance, string> _redoContentDiy = new Dictionary<PageInstance, string>();//存储备注每次Redo的数据
        RecordInfo _startRecordInfo;
        RecordInfo _endRecordInfo;

        /// <summary>
        /// Registering the same page again replaces its text, so only the last value given for a
        /// page is kept.
        /// </summary>
        public void UndoNoteContent(PageInstance page, string UndoContent)
        {
            if(_undoContentDiy != null)
            {
                if(!_undoContentDiy.ContainsKey(page))
                {
                    _undoContentDiy.Add(page, UndoContent);
                }
                else
                {
                    _undoContentDiy[page] = UndoContent;
                }
               
            }
        }

        public void RedoNoteContent(PageInstance page, string RedoContent)
        {
            if(_redoContentDiy != null)
            {
                if(!_redoContentDiy.ContainsKey(page))
                {
                    _redoContentDiy.Add(page, RedoContent);
                }
                else
                {
                    _redoContentDiy[page] = RedoContent;
                }
            }
        }

        public override void Undo()
        {
            base.Undo(); 
            if(_undoContentDiy != null && _undoContentDiy.Count > 0)
            {
                // Pages are found by walking the current file's pages, so entries for pages that
                // are not in the current file are not applied.
                for (int i = 0; i < _undoContentDiy.Count;i++ )
                {
                    for(int j = 0;j< FileManager.Instance.CurrentFile.PageCount;j++)
                    {
                        PageInstance tempPage = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, j);
                        if(_undoContentDiy.ContainsKey(tempPage))
                        {
                            tempPage.NoteContent = _undoContentDiy[tempPage];
                        }
                    }
                }
                // This is called after the page notes are written, so it receives the current
                // page's note as it now stands.
                NoteManager.Instance.Undo(FileManager.Instance.CurrentFile.CurrentPage.NoteContent);
            }
            else if (IsVaild())
            {
                // The snapshot path runs only when no undo text was registered and both
                // StartRecord and EndRecord have produced records.
                SetUndoRedoData(_startRecordInfo);
                NoteManager.Instance.Undo(FileManager.Instance.CurrentFile.CurrentPage.NoteContent);
            }
        }
        public override void Redo()
        {
            base.Redo(); 
            if (_redoContentDiy != null && _redoContentDiy.Count > 0)
            {
                for (int i = 0; i < _redoContentDiy.Count; i++)
                {
                    for (int j = 0; j < FileManager.Instance.CurrentFile.PageCount; j++)
                    {
                        PageInstance tempPage = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, j);
                        if (_redoContentDiy.ContainsKey(tempPage))
                        {
                            tempPage.NoteContent = _redoContentDiy[tempPage];
                        }
                    }
                }
                NoteManager.Instance.Redo(FileManager.Instance.CurrentFile.CurrentPage.NoteContent);
            }
            else if (IsVaild())
            {
                // As with undo, the end snapshot is used only when no redo text was registered.
                SetUndoRedoData(_endRecordInfo);
                NoteManager.Instance.Redo(FileManager.Instance.CurrentFile.CurrentPage.NoteContent);
            }
        }

        public void StartRecord(List<PageInstance> pages)
        {
            _startRecordInfo = GetRecordInfo(pages);
        }

        public void EndRecord(List<PageInstance> pages)
        {
            _endRecordInfo = GetRecordInfo(pages);
        }

        public bool IsVaild()
        {
            return _startRecordInfo.pageTransition != null && _endRecordInfo.pageTransition != null;
        }

        private RecordInfo GetRecordInfo(List<PageInstance> pages)
        {
            RecordInfo info = new RecordInfo();
            info.pageTransition = new Dictionary<PageInstance, string>();
            // Pages are added with Dictionary.Add, so a null list or a page listed twice throws
            // instead of producing a record.
            for (int i = 0; i < pages.Count; i++)
            {
                // The text is read from pageData.NoteContent, while SetUndoRedoData writes to the
                // page's NoteContent.
                info.pageTransition.Add(pages[i], pages[i].pageData.NoteContent);
            }
            return info;
        }

        private void SetUndoRedoData(RecordInfo recordInfo)
        {
            // All recorded pages are written, whether or not they are still in the current file.
            foreach (var page in recordInfo.pageTransition)
            {
                page.Key.NoteContent = page.Value;
            }
        }
    }
}
